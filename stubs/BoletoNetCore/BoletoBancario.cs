// Stand-in for the BoletoNetCore package: renders one slip (recibo do pagador and ficha de
// compensação) as plain HTML with its own style, the bar code drawn in HTML and CSS.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;

namespace BoletoNetCore
{
    public class BoletoBancario
    {
        private static readonly NumberFormatInfo Reais = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "." };

        // O último bloco de boleto da página não força uma página em branco depois dele.
        private const string Estilo = "<meta charset=\"utf-8\"><style>" +
            "body{font-family:Arial,Helvetica,sans-serif;font-size:11px}" +
            "table.f,table.h,table.carne{width:100%;border-collapse:collapse}" +
            ".f td{border:1px solid #000;padding:1px 3px;vertical-align:top}.f td.d{width:25%;text-align:right}" +
            ".f small{display:block;font-size:8px}.h td{border-bottom:2px solid #000;padding:2px 4px;font-weight:bold}" +
            ".h .bc{font-size:18px;width:70px;text-align:center;border-left:2px solid #000;border-right:2px solid #000}" +
            ".h .ld{text-align:right;font-size:13px}.logo{max-height:30px}.rodape{text-align:right;font-size:9px}" +
            ".corte{border-top:1px dashed #000;margin:12px 0}.carne td{vertical-align:top}" +
            ".carne td.canhoto{width:25%;padding-right:8px;border-right:1px dashed #000}" +
            ".cb{height:50px;margin:6px 0;white-space:nowrap;font-size:0}.cb i{display:inline-block;height:50px}" +
            ".pn,.bn{width:1px}.pw,.bw{width:3px}.pn,.pw{background:#000}" +
            "body>div:last-child{page-break-after:auto!important}</style>";

        public Boleto Boleto { get; set; }
        public bool FormatoCarne { get; set; }
        public bool OcultarInstrucoes { get; set; }
        public bool MostrarComprovanteEntrega { get; set; }
        public bool MostrarEnderecoBeneficiario { get; set; }
        public bool ExibirDemonstrativo { get; set; }
        public bool MostrarCodigoCarteira { get; set; }
        public bool MostrarComprovanteEntregaLivre { get; set; }
        public bool OcultarEnderecoPagador { get; set; }
        public bool OcultarReciboPagador { get; set; }
        public bool MostrarContraApresentacaoNaDataVencimento { get; set; }

        // O segundo parâmetro não tem efeito neste substituto.
        public string MontaHtmlEmbedded(bool convertLinhaDigitavelToImage, bool opcaoSemUso, string urlImagemLogo)
        {
            var b = Boleto;
            var beneficiario = b.Banco.Beneficiario;
            var conta = beneficiario.ContaBancaria;
            var linha = b.CodigoBarra.LinhaDigitavel;
            var codigoBanco = $"<td class=\"bc\">{b.Banco.Codigo:000}-{H(b.Banco.Digito)}</td>";
            var cabecalho = "<table class=\"h\"><tr><td>" +
                (string.IsNullOrEmpty(urlImagemLogo) ? "" : $"<img class=\"logo\" src=\"{H(urlImagemLogo)}\">") +
                "</td>" + codigoBanco + "<td class=\"ld\">" +
                (convertLinhaDigitavelToImage ? ImagemSvg(linha) : H(linha)) + "</td></tr></table>";

            var nomeBeneficiario = H(beneficiario.Nome) + (beneficiario.MostrarCNPJnoBoleto ? " - CPF/CNPJ: " + H(beneficiario.CPFCNPJ) : "");
            var vencimento = MostrarContraApresentacaoNaDataVencimento ? "Contra Apresentação" : Data(b.DataVencimento);
            var agenciaCodigo = H($"{conta.Agencia}-{conta.DigitoAgencia} / {conta.Conta}-{conta.DigitoConta}");
            var pagador = $"{H(b.Pagador.Nome)} - CPF/CNPJ: {H(b.Pagador.CPFCNPJ)}";
            var recibo = new[]
            {
                Celula("Beneficiário", nomeBeneficiario), Celula("Agência/Código do Beneficiário", agenciaCodigo, "d"),
                Celula("Vencimento", vencimento, "d"), Celula("Pagador", pagador), Celula("Nosso Número", H(b.NossoNumeroFormatado), "d"),
                Celula("Nº do Documento", H(b.NumeroDocumento), "d"), Celula("(=) Valor do Documento", Valor(b.ValorTitulo), "d"),
            };

            var instrucoes = OcultarInstrucoes || !b.ImprimirMensagemInstrucao ? "" : string.Join("<br>",
                new[] { b.MensagemInstrucoesCaixa, b.MensagemInstrucoesCaixaFormatado, b.MensagemLivre, b.MensagemProtesto }
                    .Where(m => !string.IsNullOrEmpty(m)).Select(H)).Replace("\n", "<br>");
            var auxiliares = b.ImprimirValoresAuxiliares;
            // Local de Pagamento is fixed Bradesco text in this stub for every bank, while
            // BoletoNetCore fills it from the slip's LocalPagamento.
            var ficha = cabecalho +
                Linha(Celula("Local de Pagamento", "Pagável preferencialmente na rede Bradesco ou Bradesco Expresso"), Celula("Vencimento", vencimento, "d")) +
                Linha(Celula("Beneficiário", nomeBeneficiario + (MostrarEnderecoBeneficiario ? "<br>" + EnderecoCompleto(beneficiario.Endereco) : "")),
                    Celula("Agência/Código do Beneficiário", agenciaCodigo, "d")) +
                Linha(Celula("Data do Documento", Data(b.DataEmissao)), Celula("Nº do Documento", H(b.NumeroDocumento)),
                    Celula("Espécie Doc.", b.EspecieDocumento.ToString()), Celula("Aceite", H(b.Aceite)),
                    Celula("Data Processamento", Data(b.DataProcessamento)), Celula("Nosso Número", H(b.NossoNumeroFormatado), "d")) +
                Linha(Celula("Uso do Banco", H(b.UsoBanco)), Celula("Carteira", H((MostrarCodigoCarteira ? b.Carteira + " " : "") + b.CarteiraImpressaoBoleto)),
                    Celula("Espécie", H(b.EspecieMoeda)), Celula("Quantidade", b.QuantidadeMoeda == 0 ? "" : b.QuantidadeMoeda.ToString()),
                    Celula("Valor", H(b.ValorMoeda)), Celula("(=) Valor do Documento", Valor(b.ValorTitulo), "d")) +
                Linha(Celula("Instruções (texto de responsabilidade do beneficiário)", instrucoes),
                    "<td class=\"d\" style=\"padding:0\">" +
                    Linha(Celula("(-) Desconto", auxiliares ? Valor(b.ValorDesconto) : "", "d")) +
                    Linha(Celula("(+) Multa", auxiliares ? Valor(b.ValorMulta) : "", "d")) +
                    Linha(Celula("(+) Juros ao Dia", auxiliares ? Valor(b.ValorJurosDia) : "", "d")) +
                    Linha(Celula("(=) Valor Cobrado", "", "d")) + "</td>") +
                Linha(Celula("Pagador", pagador + (OcultarEnderecoPagador ? "" : "<br>" + EnderecoCompleto(b.Pagador.Endereco)))) +
                (string.IsNullOrEmpty(b.Avalista.Nome) ? "" :
                    Linha(Celula("Sacador/Avalista", $"{H(b.Avalista.Nome)} - CPF/CNPJ: {H(b.Avalista.CPFCNPJ)}<br>{EnderecoCompleto(b.Avalista.Endereco)}"))) +
                CodigoDeBarras(b.CodigoBarra.CodigoDeBarras) + "<div class=\"rodape\">Autenticação Mecânica - Ficha de Compensação</div>";

            var html = new StringBuilder(Estilo);
            if (MostrarComprovanteEntrega)
                html.Append(cabecalho + "<b>Comprovante de Entrega</b>" + Linha(recibo[0], recibo[4], recibo[5]) + Linha(recibo[3], recibo[2], recibo[6]) +
                    Linha(Celula("Motivos de não entrega (para uso do entregador)", string.Join(" ",
                        new[] { "Mudou-se", "Ausente", "Recusado", "Não procurado", "Endereço insuficiente", "Desconhecido", "Falecido", "Não existe o nº indicado", "Outros" }
                            .Select(m => "( ) " + m)))) +
                    Linha(Celula("Recebi(emos) o bloqueto com as características acima. Data", "&nbsp;"), Celula("Assinatura", "&nbsp;")) + Corte);
            if (MostrarComprovanteEntregaLivre)
                html.Append("<b>Comprovante de Entrega</b>" + Linha(Celula("Nome", "&nbsp;"), Celula("Documento", "&nbsp;")) +
                    Linha(Celula("Data", "&nbsp;"), Celula("Assinatura", "&nbsp;")) + Corte);
            if (ExibirDemonstrativo)
                html.Append("<b>Demonstrativo</b>" +
                    Linha(Celula("Valor do Documento", Valor(b.ValorTitulo), "d")) + Linha(Celula("(-) Desconto", Valor(b.ValorDesconto), "d")) +
                    Linha(Celula("(-) Abatimento", Valor(b.ValorAbatimento), "d")) + Linha(Celula("(+) Multa", Valor(b.ValorMulta), "d")) +
                    Linha(Celula("(+) Juros ao Dia", Valor(b.ValorJurosDia), "d")) + Corte);
            if (OcultarReciboPagador)
                html.Append(ficha);
            else if (FormatoCarne)
                html.Append("<table class=\"carne\"><tr><td class=\"canhoto\">" + "<table class=\"h\"><tr>" + codigoBanco + "</tr></table>" +
                    string.Concat(recibo.Select(c => Linha(c))) + "<div class=\"rodape\">Recibo do Pagador</div></td><td>" + ficha + "</td></tr></table>");
            else
                html.Append(cabecalho + Linha(recibo.Take(3).ToArray()) + Linha(recibo.Skip(3).ToArray()) +
                    "<div class=\"rodape\">Recibo do Pagador - Autenticação Mecânica</div>" + Corte + ficha);
            return html.ToString();
        }

        private const string Corte = "<div class=\"corte\"></div>";

        private static string H(string texto) => WebUtility.HtmlEncode(texto ?? "");

        private static string Data(DateTime data) => data == DateTime.MinValue ? "" : data.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

        private static string Valor(decimal valor) => valor.ToString("N2", Reais);

        private static string Celula(string rotulo, string valorHtml, string classe = "") => $"<td class=\"{classe}\"><small>{rotulo}</small>{valorHtml}</td>";

        private static string Linha(params string[] celulas) => "<table class=\"f\"><tr>" + string.Concat(celulas) + "</tr></table>";

        private static string EnderecoCompleto(Endereco e) => H($"{e.Logradouro} - {e.Bairro} - {e.Cidade}/{e.UF} - CEP {e.CEP}");

        private static string ImagemSvg(string texto) =>
            "<img src=\"data:image/svg+xml;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(
                $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{texto.Length * 9}\" height=\"20\"><text x=\"0\" y=\"15\" font-family=\"Arial\" font-size=\"14\" font-weight=\"bold\">{H(texto)}</text></svg>")) + "\">";

        // Interleaved 2 of 5: cada par de dígitos dá cinco barras (primeiro dígito) e cinco espaços (segundo),
        // dois largos em cada cinco; começa com barra-espaço-barra-espaço estreitos e termina com barra larga, espaço e barra estreitos.
        private static string CodigoDeBarras(string codigo)
        {
            var padroes = new[] { "nnwwn", "wnnnw", "nwnnw", "wwnnn", "nnwnw", "wnwnn", "nwwnn", "nnnww", "wnnwn", "nwnwn" };
            var larguras = new StringBuilder("nnnn");
            for (var i = 0; i + 1 < codigo.Length; i += 2)
                for (var j = 0; j < 5; j++)
                    larguras.Append(padroes[codigo[i] - '0'][j]).Append(padroes[codigo[i + 1] - '0'][j]);
            larguras.Append("wnn");
            var html = new StringBuilder("<div class=\"cb\">");
            for (var k = 0; k < larguras.Length; k++)
                html.Append(k % 2 == 0 ? "<i class=\"p" : "<i class=\"b").Append(larguras[k]).Append("\"></i>");
            return html.Append("</div>").ToString();
        }
    }
}
