// Stand-in for the BoletoNetCore package: the bank, its beneficiary and the parties of a slip.
// Only Bradesco (237) is implemented.
using System;

namespace BoletoNetCore
{
    public interface IBanco
    {
        int Codigo { get; }
        string Digito { get; }
        string Nome { get; }
        Beneficiario Beneficiario { get; set; }
        void FormataBeneficiario();
    }

    public static class Banco
    {
        public static IBanco Instancia(int codigo)
        {
            // Any bank code other than 237 throws here in this stub, while the BoletoNetCore
            // package also returns implementations for several other Brazilian banks.
            if (codigo != 237)
                throw new Exception($"Banco {codigo} não implementado.");
            return new BancoBradesco();
        }
    }

    internal class BancoBradesco : IBanco
    {
        public int Codigo => 237;
        public string Digito => "2";
        public string Nome => "Banco Bradesco S.A.";
        public Beneficiario Beneficiario { get; set; }

        // Confere e completa com zeros a agência, a conta e a carteira padrão.
        public void FormataBeneficiario()
        {
            var conta = Beneficiario.ContaBancaria;
            conta.Agencia = Formato.Digitos(conta.Agencia, 4, "Agência");
            conta.Conta = Formato.Digitos(conta.Conta, 7, "Conta");
            conta.CarteiraPadrao = Formato.Digitos(conta.CarteiraPadrao, 2, "Carteira");
        }
    }

    public class Beneficiario
    {
        public string CPFCNPJ { get; set; } = string.Empty;
        public string Codigo { get; set; } = string.Empty;
        public string CodigoDV { get; set; } = string.Empty;
        public string CodigoTransmissao { get; set; } = string.Empty;
        public string Nome { get; set; } = string.Empty;
        public bool MostrarCNPJnoBoleto { get; set; }
        public ContaBancaria ContaBancaria { get; set; } = new ContaBancaria();
        public Endereco Endereco { get; set; } = new Endereco();
    }

    public class ContaBancaria
    {
        public string Agencia { get; set; } = string.Empty;
        public string DigitoAgencia { get; set; } = string.Empty;
        public string Conta { get; set; } = string.Empty;
        public string DigitoConta { get; set; } = string.Empty;
        public string CarteiraPadrao { get; set; } = string.Empty;
        public string VariacaoCarteiraPadrao { get; set; } = string.Empty;
        public TipoCarteira TipoCarteiraPadrao { get; set; }
        public TipoFormaCadastramento TipoFormaCadastramento { get; set; }
        public TipoImpressaoBoleto TipoImpressaoBoleto { get; set; }
    }

    public class Endereco
    {
        public string LogradouroEndereco { get; set; } = string.Empty;
        public string LogradouroNumero { get; set; } = string.Empty;
        public string LogradouroComplemento { get; set; } = string.Empty;
        public string Bairro { get; set; } = string.Empty;
        public string Cidade { get; set; } = string.Empty;
        public string UF { get; set; } = string.Empty;
        public string CEP { get; set; } = string.Empty;

        internal string Logradouro => $"{LogradouroEndereco}, {LogradouroNumero} {LogradouroComplemento}".Trim(' ', ',');
    }

    public class Pagador
    {
        public string CPFCNPJ { get; set; } = string.Empty;
        public string Nome { get; set; } = string.Empty;
        public string Observacoes { get; set; } = string.Empty;
        public Endereco Endereco { get; set; } = new Endereco();
    }
}
