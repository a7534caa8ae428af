// Stand-in for the BoletoNetCore package: reads Bradesco's CNAB400 return file or a CNAB240 return
// file in FEBRABAN's layout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using static BoletoNetCore.Formato;

namespace BoletoNetCore
{
    public class ArquivoRetorno
    {
        private readonly IBanco _banco;
        private readonly TipoArquivo _tipo;
        private readonly bool _variasCarteiras;

        // Códigos de movimento do retorno de cobrança do Bradesco.
        private static readonly Dictionary<string, string> Movimentos = new Dictionary<string, string>
        {
            ["02"] = "Entrada Confirmada", ["03"] = "Entrada Rejeitada", ["06"] = "Liquidação Normal",
            ["09"] = "Baixado Automaticamente via Arquivo", ["10"] = "Baixado conforme Instruções da Agência",
            ["11"] = "Em Ser - Arquivo de Títulos Pendentes", ["12"] = "Abatimento Concedido", ["13"] = "Abatimento Cancelado",
            ["14"] = "Vencimento Alterado", ["15"] = "Liquidação em Cartório", ["16"] = "Título Pago em Cheque - Vinculado",
            ["17"] = "Liquidação após Baixa ou Título não Registrado", ["18"] = "Acerto de Depositária",
            ["19"] = "Confirmação de Recebimento de Instrução de Protesto",
            ["20"] = "Confirmação de Recebimento de Instrução de Sustação de Protesto",
            ["21"] = "Acerto do Controle do Participante", ["22"] = "Título com Pagamento Cancelado",
            ["23"] = "Entrada do Título em Cartório", ["24"] = "Entrada Rejeitada por CEP Irregular",
            ["27"] = "Baixa Rejeitada", ["28"] = "Débito de Tarifas/Custas", ["29"] = "Ocorrências do Pagador",
            ["30"] = "Alteração de Outros Dados Rejeitada", ["32"] = "Instrução Rejeitada",
            ["33"] = "Confirmação do Pedido de Alteração de Outros Dados", ["34"] = "Retirado de Cartório e Manutenção em Carteira",
            ["35"] = "Desagendamento do Débito Automático", ["40"] = "Estorno de Pagamento", ["55"] = "Sustado Judicial",
        };

        public ArquivoRetorno(IBanco banco, TipoArquivo tipoArquivo, bool variasCarteiras)
        {
            _banco = banco;
            _tipo = tipoArquivo;
            _variasCarteiras = variasCarteiras;
        }

        public Boletos LerArquivoRetorno(Stream arquivo)
        {
            var boletos = new Boletos { Banco = _banco };
            var leitor = new StreamReader(arquivo, Encoding.GetEncoding(28591));
            var header = leitor.ReadLine() ?? "";
            var cnab400 = _tipo == TipoArquivo.CNAB400;
            // Header de retorno (tipo 0, operação 2) deste banco.
            var valido = cnab400
                ? header.Length >= 79 && header.StartsWith("02") && Ler(header, 77, 3) == Num(_banco.Codigo, 3)
                : header.Length >= 143 && header[7] == '0' && header[142] == '2' && Ler(header, 1, 3) == Num(_banco.Codigo, 3);
            if (!valido)
                throw new Exception($"O arquivo não é um arquivo de retorno {_tipo} do banco {_banco.Codigo}.");

            string linha;
            while ((linha = leitor.ReadLine()) != null)
            {
                // CNAB400: registros de detalhe (tipo 1); CNAB240: segmentos (tipo 3) T e U.
                var segmento = cnab400 || linha.Length < 240 || linha[7] != '3' ? ' ' : linha[13];
                if (cnab400 && linha.StartsWith("1"))
                    boletos.Add(Detalhe400(linha));
                else if (segmento == 'T')
                    boletos.Add(SegmentoT(linha));
                else if (segmento == 'U' && boletos.Count > 0)
                    SegmentoU(boletos[boletos.Count - 1], linha);
            }
            return boletos;
        }

        private Boleto NovoBoleto(string linha, string movimento, string carteira, string nossoNumero, string digito)
        {
            var conta = _banco.Beneficiario.ContaBancaria;
            return new Boleto(_banco)
            {
                RegistroArquivoRetorno = linha,
                CodigoMovimentoRetorno = movimento,
                DescricaoMotivoOcorrencia = Movimentos.TryGetValue(movimento, out var descricao) ? descricao : $"Movimento {movimento} desconhecido",
                Carteira = _variasCarteiras ? Num(carteira, 2) : conta.CarteiraPadrao,
                TipoCarteira = conta.TipoCarteiraPadrao,
                NossoNumero = nossoNumero,
                NossoNumeroDV = digito,
            };
        }

        private Boleto Detalhe400(string linha)
        {
            var boleto = NovoBoleto(linha, Ler(linha, 109, 2), Ler(linha, 22, 3), Ler(linha, 71, 11), Ler(linha, 82, 1));
            boleto.NumeroControleParticipante = Ler(linha, 38, 25);
            boleto.DataProcessamento = LerData(linha, 111, "ddMMyy");
            boleto.NumeroDocumento = Ler(linha, 117, 10);
            boleto.DataVencimento = LerData(linha, 147, "ddMMyy");
            boleto.ValorTitulo = LerValor(linha, 153, 13);
            boleto.BancoCobradorRecebedor = Ler(linha, 166, 3);
            boleto.AgenciaCobradoraRecebedora = Ler(linha, 169, 5);
            boleto.ValorTarifas = LerValor(linha, 176, 13);
            boleto.ValorOutrasDespesas = LerValor(linha, 189, 13);
            boleto.ValorIOF = LerValor(linha, 215, 13);
            boleto.ValorAbatimento = LerValor(linha, 228, 13);
            boleto.ValorDesconto = LerValor(linha, 241, 13);
            boleto.ValorPago = LerValor(linha, 254, 13);
            boleto.ValorJurosDia = LerValor(linha, 267, 13);
            boleto.ValorOutrosCreditos = LerValor(linha, 280, 13);
            boleto.DataCredito = LerData(linha, 296, "ddMMyy");
            boleto.CodigoMotivoOcorrencia = Ler(linha, 319, 10);
            boleto.ValorPagoCredito = boleto.ValorPago - boleto.ValorTarifas;
            return boleto;
        }

        private Boleto SegmentoT(string linha)
        {
            var boleto = NovoBoleto(linha, Ler(linha, 16, 2), Ler(linha, 38, 3), Ler(linha, 46, 11), Ler(linha, 57, 1));
            boleto.TipoCarteira = (TipoCarteira)int.Parse(Num(Ler(linha, 58, 1), 1));
            boleto.NumeroDocumento = Ler(linha, 59, 15);
            boleto.DataVencimento = LerData(linha, 74, "ddMMyyyy");
            boleto.ValorTitulo = LerValor(linha, 82, 15);
            boleto.BancoCobradorRecebedor = Ler(linha, 97, 3);
            boleto.AgenciaCobradoraRecebedora = Ler(linha, 100, 5);
            boleto.NumeroControleParticipante = Ler(linha, 106, 25);
            boleto.Pagador.CPFCNPJ = Num(Ler(linha, 134, 15), Ler(linha, 133, 1) == "1" ? 11 : 14);
            boleto.Pagador.Nome = Ler(linha, 149, 40);
            boleto.ValorTarifas = LerValor(linha, 199, 15);
            boleto.CodigoMotivoOcorrencia = Ler(linha, 214, 10);
            return boleto;
        }

        private static void SegmentoU(Boleto boleto, string linha)
        {
            boleto.RegistroArquivoRetorno += Environment.NewLine + linha;
            boleto.ValorJurosDia = LerValor(linha, 18, 15);
            boleto.ValorDesconto = LerValor(linha, 33, 15);
            boleto.ValorAbatimento = LerValor(linha, 48, 15);
            boleto.ValorIOF = LerValor(linha, 63, 15);
            boleto.ValorPago = LerValor(linha, 78, 15);
            boleto.ValorPagoCredito = LerValor(linha, 93, 15);
            boleto.ValorOutrasDespesas = LerValor(linha, 108, 15);
            boleto.ValorOutrosCreditos = LerValor(linha, 123, 15);
            boleto.DataProcessamento = LerData(linha, 138, "ddMMyyyy");
            boleto.DataCredito = LerData(linha, 146, "ddMMyyyy");
        }
    }
}
