// Stand-in for the BoletoNetCore package: the remittance file, in Bradesco's CNAB400 layout or in
// FEBRABAN's CNAB240 layout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BoletoNetCore.Enums;
using static BoletoNetCore.Formato;

namespace BoletoNetCore
{
    public class ArquivoRemessa
    {
        private readonly IBanco _banco;
        private readonly TipoArquivo _tipo;
        private readonly int _numeroArquivoRemessa;

        public ArquivoRemessa(IBanco banco, TipoArquivo tipoArquivo, int numeroArquivoRemessa)
        {
            _banco = banco;
            _tipo = tipoArquivo;
            _numeroArquivoRemessa = numeroArquivoRemessa;
        }

        public void GerarArquivoRemessa(Boletos boletos, Stream arquivo)
        {
            var agora = DateTime.Now;
            var linhas = _tipo == TipoArquivo.CNAB400 ? Cnab400(boletos, agora)
                : _tipo == TipoArquivo.CNAB240 ? Cnab240(boletos, agora)
                : throw new Exception($"Tipo de arquivo de remessa {(int)_tipo} não implementado.");
            var bytes = Encoding.ASCII.GetBytes(string.Concat(linhas.Select(l => l + "\r\n")));
            arquivo.Write(bytes, 0, bytes.Length);
        }

        private List<string> Cnab400(Boletos boletos, DateTime agora)
        {
            var beneficiario = _banco.Beneficiario;
            var conta = beneficiario.ContaBancaria;
            var linhas = new List<string>
            {
                "01REMESSA01" + Alfa("COBRANCA", 15) + Num(beneficiario.Codigo, 20) + Alfa(beneficiario.Nome, 30) +
                Num(_banco.Codigo, 3) + Alfa("BRADESCO", 15) + Data(agora, "ddMMyy") + Alfa("", 8) + "MX" +
                Num(_numeroArquivoRemessa, 7) + Alfa("", 277) + Num(1, 6)
            };
            foreach (var b in boletos)
            {
                var pagador = b.Pagador;
                var avalista = TemAvalista(b) ? Num(b.Avalista.CPFCNPJ, 15) + "  " + Alfa(b.Avalista.Nome, 43) : Alfa("", 60);
                linhas.Add("1" + Num(0, 19) + "0" + Num(b.Carteira, 3) + Num(conta.Agencia, 5) + Num(conta.Conta, 7) +
                    Num(conta.DigitoConta, 1) + Alfa(b.NumeroControleParticipante, 25) + "000" +
                    (b.TipoCodigoMulta == TipoCodigoMulta.Percentual ? "2" : "0") + Valor(b.PercentualMulta, 4) +
                    b.NossoNumero + Alfa(b.NossoNumeroDV, 1) + Num(0, 10) + Num((int)conta.TipoImpressaoBoleto, 1) + "N" +
                    Alfa("", 11) + "2" + Alfa("", 2) + "01" + Alfa(b.NumeroDocumento, 10) + Data(b.DataVencimento, "ddMMyy") +
                    Valor(b.ValorTitulo, 13) + Num(0, 8) + Especie400(b.EspecieDocumento) + "N" + Data(b.DataEmissao, "ddMMyy") +
                    Num(b.CodigoInstrucao1, 2) + Num(b.CodigoInstrucao2, 2) + Valor(b.ValorJurosDia, 13) +
                    Data(b.DataDesconto, "ddMMyy") + Valor(b.ValorDesconto, 13) + Valor(0, 13) + Valor(b.ValorAbatimento, 13) +
                    Num(TipoInscricao(pagador.CPFCNPJ), 2) + Num(pagador.CPFCNPJ, 14) + Alfa(pagador.Nome, 40) +
                    Alfa(pagador.Endereco.Logradouro, 40) + Alfa(b.MensagemArquivoRemessa, 12) + Num(pagador.Endereco.CEP, 8) +
                    avalista + Num(linhas.Count + 1, 6));
            }
            linhas.Add("9" + Alfa("", 393) + Num(linhas.Count + 1, 6));
            return linhas;
        }

        private static string Especie400(TipoEspecieDocumento especie)
        {
            switch (especie)
            {
                case TipoEspecieDocumento.DM: return "01";
                case TipoEspecieDocumento.NP: return "02";
                case TipoEspecieDocumento.RC: return "05";
                case TipoEspecieDocumento.DS: return "12";
                default: return "99";
            }
        }

        private List<string> Cnab240(Boletos boletos, DateTime agora)
        {
            var beneficiario = _banco.Beneficiario;
            var conta = beneficiario.ContaBancaria;
            var banco = Num(_banco.Codigo, 3);
            var contaCorrente = Num(conta.Agencia, 5) + Alfa(conta.DigitoAgencia, 1) + Num(conta.Conta, 12) + Alfa(conta.DigitoConta, 1) + " ";
            var empresa = Alfa(beneficiario.Codigo, 20) + contaCorrente + Alfa(beneficiario.Nome, 30);
            var inscricao = TipoInscricao(beneficiario.CPFCNPJ).ToString();
            var linhas = new List<string>
            {
                banco + "00000" + Alfa("", 9) + inscricao + Num(beneficiario.CPFCNPJ, 14) + empresa + Alfa("BRADESCO", 30) +
                Alfa("", 10) + "1" + Data(agora, "ddMMyyyyHHmmss") + Num(_numeroArquivoRemessa, 6) + "08400000" + Alfa("", 69),
                banco + "00011R01  042 " + inscricao + Num(beneficiario.CPFCNPJ, 15) + empresa + Alfa("", 80) +
                Num(_numeroArquivoRemessa, 8) + Data(agora, "ddMMyyyy") + Num(0, 8) + Alfa("", 33)
            };
            var segmento = 0;
            string Segmento(string tipo) => banco + "00013" + Num(++segmento, 5) + tipo + " 01";
            foreach (var b in boletos)
            {
                var pagador = b.Pagador;
                linhas.Add(Segmento("P") + contaCorrente + Num(b.Carteira, 3) + "00000" + b.NossoNumero + Alfa(b.NossoNumeroDV, 1) +
                    Num((int)b.TipoCarteira, 1) + Num((int)conta.TipoFormaCadastramento, 1) + "1" +
                    Num((int)conta.TipoImpressaoBoleto, 1) + Num((int)conta.TipoImpressaoBoleto, 1) + Alfa(b.NumeroDocumento, 15) +
                    Data(b.DataVencimento, "ddMMyyyy") + Valor(b.ValorTitulo, 15) + Num(0, 6) + Num((int)b.EspecieDocumento, 2) +
                    Alfa(b.Aceite, 1) + Data(b.DataEmissao, "ddMMyyyy") +
                    Num((int)b.TipoJuros, 1) + Data(b.DataJuros, "ddMMyyyy") + Valor(b.ValorJurosDia, 15) +
                    Desconto(b.ValorDesconto, b.DataDesconto) + Valor(0, 15) + Valor(b.ValorAbatimento, 15) +
                    Alfa(b.NumeroControleParticipante, 25) + Num((int)b.CodigoProtesto, 1) + Num(b.DiasProtesto, 2) +
                    Num((int)b.CodigoBaixaDevolucao, 1) + Num(b.DiasBaixaDevolucao, 3) + Num((int)b.TipoMoeda, 2) + Num(0, 10) + " ");
                linhas.Add(Segmento("Q") + TipoInscricao(pagador.CPFCNPJ) + Num(pagador.CPFCNPJ, 15) + Alfa(pagador.Nome, 40) +
                    Alfa(pagador.Endereco.Logradouro, 40) + Alfa(pagador.Endereco.Bairro, 15) + Num(pagador.Endereco.CEP, 8) +
                    Alfa(pagador.Endereco.Cidade, 15) + Alfa(pagador.Endereco.UF, 2) +
                    (TemAvalista(b) ? TipoInscricao(b.Avalista.CPFCNPJ) : 0) + Num(b.Avalista.CPFCNPJ, 15) + Alfa(b.Avalista.Nome, 40) +
                    "000" + Alfa("", 28));
                // Segmento R: multa e segundo e terceiro descontos.
                if (b.PercentualMulta + b.ValorMulta + b.ValorDesconto2 + b.ValorDesconto3 > 0)
                    linhas.Add(Segmento("R") + Desconto(b.ValorDesconto2, b.DataDesconto2) + Desconto(b.ValorDesconto3, b.DataDesconto3) +
                        Num((int)b.TipoCodigoMulta, 1) + Data(b.DataMulta, "ddMMyyyy") +
                        Valor(b.TipoCodigoMulta == TipoCodigoMulta.Percentual ? b.PercentualMulta : b.ValorMulta, 15) +
                        Alfa("", 10) + Alfa(b.MensagemArquivoRemessa, 80) + Alfa("", 20) + Num(0, 32) + Alfa("", 9));
            }
            linhas.Add(banco + "00015" + Alfa("", 9) + Num(segmento + 2, 6) + Num(boletos.Count, 6) +
                Valor(boletos.Sum(b => b.ValorTitulo), 17) + Num(0, 69) + Alfa("", 125));
            linhas.Add(banco + "99999" + Alfa("", 9) + Num(1, 6) + Num(linhas.Count + 1, 6) + Num(0, 6) + Alfa("", 205));
            return linhas;
        }

        // Código (1: valor fixo até a data), data e valor de um desconto.
        private static string Desconto(decimal valor, DateTime data) => (valor > 0 ? "1" : "0") + Data(data, "ddMMyyyy") + Valor(valor, 15);

        private static bool TemAvalista(Boleto boleto) => !string.IsNullOrEmpty(boleto.Avalista.Nome);
    }
}
