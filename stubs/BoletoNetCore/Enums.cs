// Stand-in for the BoletoNetCore package: the enums that MetodosBoletosNetCoreVFP casts to.
// Their values are the codes written to the remittance files.
namespace BoletoNetCore
{
    public enum TipoArquivo { CNAB240 = 0, CNAB400 = 1 }
    public enum TipoCarteira { CarteiraCobrancaSimples = 1, CarteiraCobrancaVinculada = 2, CarteiraCobrancaCaucionada = 3, CarteiraCobrancaDescontada = 4 }
    public enum TipoFormaCadastramento { ComRegistro = 1, SemRegistro = 2 }
    public enum TipoImpressaoBoleto { Banco = 1, Empresa = 2 }
    // Códigos FEBRABAN (CNAB240); o CNAB400 do Bradesco usa os seus.
    public enum TipoEspecieDocumento { DM = 2, DS = 4, NP = 12, RC = 17, OU = 99 }
    public enum TipoJuros { ValorDia = 1, TaxaMensal = 2, Isento = 3 }
    public enum TipoCodigoProtesto { ProtestarDiasCorridos = 1, ProtestarDiasUteis = 2, NaoProtestar = 3 }
    public enum TipoMoeda { BRL = 9 }
    public enum TipoCodigoBaixaDevolucao { BaixarDevolver = 1, NaoBaixarNaoDevolver = 2 }
}

namespace BoletoNetCore.Enums
{
    public enum TipoCodigoMulta { Isento = 0, Valor = 1, Percentual = 2 }
}
