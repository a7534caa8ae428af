// Stand-in for the BoletoNetCore package: the slip, its bar code and a list of slips.
// ValidarDados follows Bradesco's rules (237), the only bank of this stand-in.
using System;
using System.Collections.Generic;
using BoletoNetCore.Enums;

namespace BoletoNetCore
{
    public class Boleto
    {
        public Boleto(IBanco banco)
        {
            Banco = banco;
        }

        public IBanco Banco { get; }
        public Pagador Pagador { get; set; } = new Pagador();
        public Pagador Avalista { get; set; } = new Pagador();
        public CodigoBarra CodigoBarra { get; } = new CodigoBarra();

        public DateTime DataEmissao { get; set; }
        public DateTime DataVencimento { get; set; }
        public DateTime DataProcessamento { get; set; }
        public DateTime DataCredito { get; set; }
        public decimal ValorTitulo { get; set; }
        public string NossoNumero { get; set; } = string.Empty;
        public string NossoNumeroDV { get; set; } = string.Empty;
        public string NossoNumeroFormatado => $"{Carteira}/{NossoNumero}-{NossoNumeroDV}";
        public string NumeroDocumento { get; set; } = string.Empty;
        public string NumeroControleParticipante { get; set; } = string.Empty;
        public TipoEspecieDocumento EspecieDocumento { get; set; }
        public TipoCarteira TipoCarteira { get; set; }
        public string Carteira { get; set; } = string.Empty;
        public string VariacaoCarteira { get; set; } = string.Empty;
        public string CarteiraImpressaoBoleto { get; set; } = string.Empty;
        public string Aceite { get; set; } = string.Empty;
        public string UsoBanco { get; set; } = string.Empty;
        public int CodigoMoeda { get; set; } = 9;
        public string EspecieMoeda { get; set; } = "R$";
        public int QuantidadeMoeda { get; set; }
        public string ValorMoeda { get; set; } = string.Empty;
        public TipoMoeda TipoMoeda { get; set; }

        public decimal PercentualMulta { get; set; }
        public decimal ValorMulta { get; set; }
        public DateTime DataMulta { get; set; }
        public TipoCodigoMulta TipoCodigoMulta { get; set; }
        public decimal PercentualJurosDia { get; set; }
        public decimal ValorJurosDia { get; set; }
        public DateTime DataJuros { get; set; }
        public TipoJuros TipoJuros { get; set; }
        public decimal ValorAbatimento { get; set; }
        public decimal ValorDesconto { get; set; }
        public decimal ValorDesconto2 { get; set; }
        public decimal ValorDesconto3 { get; set; }
        public DateTime DataDesconto { get; set; }
        public DateTime DataDesconto2 { get; set; }
        public DateTime DataDesconto3 { get; set; }

        public TipoCodigoProtesto CodigoProtesto { get; set; }
        public int DiasProtesto { get; set; }
        public TipoCodigoBaixaDevolucao CodigoBaixaDevolucao { get; set; }
        public int DiasBaixaDevolucao { get; set; }
        public string CodigoInstrucao1 { get; set; } = string.Empty;
        public string CodigoInstrucao2 { get; set; } = string.Empty;
        public string CodigoInstrucao3 { get; set; } = string.Empty;
        public string ComplementoInstrucao1 { get; set; } = string.Empty;
        public string ComplementoInstrucao2 { get; set; } = string.Empty;
        public string ComplementoInstrucao3 { get; set; } = string.Empty;
        public string MensagemInstrucoesCaixa { get; set; } = string.Empty;
        public string MensagemInstrucoesCaixaFormatado { get; set; } = string.Empty;
        public string MensagemArquivoRemessa { get; set; } = string.Empty;
        public string MensagemLivre { get; set; } = string.Empty;
        public string MensagemProtesto { get; set; } = string.Empty;
        public bool ImprimirMensagemInstrucao { get; set; }
        public bool ImprimirValoresAuxiliares { get; set; }

        // Preenchidos pela leitura do arquivo de retorno.
        public decimal ValorPago { get; set; }
        public decimal ValorPagoCredito { get; set; }
        public decimal ValorTarifas { get; set; }
        public decimal ValorOutrasDespesas { get; set; }
        public decimal ValorOutrosCreditos { get; set; }
        public decimal ValorIOF { get; set; }
        public string BancoCobradorRecebedor { get; set; } = string.Empty;
        public string AgenciaCobradoraRecebedora { get; set; } = string.Empty;
        public string CodigoMovimentoRetorno { get; set; } = string.Empty;
        public string CodigoMotivoOcorrencia { get; set; } = string.Empty;
        public string DescricaoMotivoOcorrencia { get; set; } = string.Empty;
        public string RegistroArquivoRetorno { get; set; } = string.Empty;

        // Confere o boleto e calcula o dígito do nosso número, o código de barras e a linha digitável.
        public void ValidarDados()
        {
            var conta = Banco.Beneficiario.ContaBancaria;
            var carteira = Formato.Digitos(string.IsNullOrEmpty(Carteira) ? conta.CarteiraPadrao : Carteira, 2, "Carteira");
            var nossoNumero = Formato.Digitos(NossoNumero, 11, "Nosso Número");
            if (ValorTitulo <= 0)
                throw new Exception("Valor do título deve ser maior que zero.");
            if (string.IsNullOrWhiteSpace(Pagador.Nome))
                throw new Exception("Nome do pagador não informado.");
            if (string.IsNullOrWhiteSpace(Pagador.CPFCNPJ))
                throw new Exception("CPF/CNPJ do pagador não informado.");

            Carteira = carteira;
            NossoNumero = nossoNumero;
            var resto = SomaPesos(carteira + nossoNumero, 7) % 11;
            NossoNumeroDV = resto == 0 ? "0" : resto == 1 ? "P" : (11 - resto).ToString();

            // Fator de vencimento: dias desde 07/10/1997, recomeçando em 1000 a cada 9000 dias a partir de 22/02/2025.
            var dias = (DataVencimento.Date - new DateTime(1997, 10, 7)).Days;
            var fator = dias < 10000 ? dias : (dias - 10000) % 9000 + 1000;
            var valor = Formato.Valor(ValorTitulo, 10);
            var campoLivre = conta.Agencia + carteira + nossoNumero + conta.Conta + "0";
            var codigoBanco = Formato.Num(Banco.Codigo, 3);
            var semDigito = codigoBanco + CodigoMoeda + Formato.Num(fator, 4) + valor + campoLivre;
            resto = SomaPesos(semDigito, 9) % 11;
            var digito = resto == 0 || resto == 1 || resto == 10 ? 1 : 11 - resto;

            CodigoBarra.CodigoBanco = codigoBanco;
            CodigoBarra.Moeda = CodigoMoeda;
            CodigoBarra.FatorVencimento = fator;
            CodigoBarra.ValorDocumento = valor;
            CodigoBarra.CampoLivre = campoLivre;
            CodigoBarra.DigitoVerificador = digito.ToString();
            CodigoBarra.CodigoDeBarras = semDigito.Insert(4, CodigoBarra.DigitoVerificador);
            CodigoBarra.LinhaDigitavel = $"{CampoLinha(semDigito.Substring(0, 4) + campoLivre.Substring(0, 5))} " +
                $"{CampoLinha(campoLivre.Substring(5, 10))} {CampoLinha(campoLivre.Substring(15, 10))} {digito} {semDigito.Substring(4, 14)}";
        }

        // Soma dos dígitos multiplicados pelos pesos 2 até pesoMaximo, da direita para a esquerda (módulo 11).
        private static int SomaPesos(string numero, int pesoMaximo)
        {
            int soma = 0, peso = 2;
            for (var i = numero.Length - 1; i >= 0; i--)
            {
                soma += (numero[i] - '0') * peso;
                peso = peso == pesoMaximo ? 2 : peso + 1;
            }
            return soma;
        }

        // Campo da linha digitável com o seu dígito módulo 10, separado por um ponto após a quinta posição.
        private static string CampoLinha(string campo)
        {
            int soma = 0, peso = 2;
            for (var i = campo.Length - 1; i >= 0; i--)
            {
                var produto = (campo[i] - '0') * peso;
                soma += produto / 10 + produto % 10;
                peso = 3 - peso;
            }
            return (campo + (10 - soma % 10) % 10).Insert(5, ".");
        }
    }

    public class CodigoBarra
    {
        public string CodigoDeBarras { get; set; } = string.Empty;
        public string LinhaDigitavel { get; set; } = string.Empty;
        public string CodigoBanco { get; set; } = string.Empty;
        public int Moeda { get; set; }
        public string CampoLivre { get; set; } = string.Empty;
        public long FatorVencimento { get; set; }
        public string ValorDocumento { get; set; } = string.Empty;
        public string DigitoVerificador { get; set; } = string.Empty;
    }

    public class Boletos : List<Boleto>
    {
        public IBanco Banco { get; set; }
    }
}
