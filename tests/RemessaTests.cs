/*
 * xUnit tests that drive MetodosBoletoProcessarRemessa through GerarBoletos with Acao 0, 1 and 2
 * and check what comes out: the computed fields in RetornoBoletos, the CNAB400 and CNAB240
 * remittance lines, the error messages for invalid data, the HTML and PDF files, and the opening
 * of the PDF. Boleto builds a minimal valid slip, and Remessa wraps slips in a Bradesco account
 * (bank 237) with remittance number 7. Remessa also points every output file into the test's own
 * temporary folder, so a test can assert that nothing was written.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MetodosBoletosNetCoreVFP;
using Xunit;

public class RemessaTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets a fresh, empty folder
    /// named by a new GUID.
    /// </summary>
    private readonly string _pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>
    /// A valid slip due 2026-12-31 for 100.00, with its instruction text printed and an 11-digit
    /// payer CPF; a test changes one field of it to reach a single case.
    /// </summary>
    private static MetodosBoleto Boleto(string nossoNumero)
    {
        var boleto = new MetodosBoleto { NossoNumero = nossoNumero, DataVencimento = new DateTime(2026, 12, 31), ValorTitulo = 100m };
        boleto.ImprimirMensagemInstrucao = true;
        boleto.MensagemInstrucoesCaixa = "Cobrar juros apos o vencimento";
        boleto.Pagador.Nome = "Pagador Teste";
        boleto.Pagador.CPFCNPJ = "12345678909";
        return boleto;
    }

    // Conta Bradesco e boletos preenchidos como o programa Visual FoxPro os preenche.
    private MetodosBoletoProcessarRemessa Remessa(int acao, params MetodosBoleto[] boletos)
    {
        // NumeroArquivoRemessa 7 is the value the CNAB400 test expects as "0000007" in header
        // positions 111-117.
        var remessa = new MetodosBoletoProcessarRemessa { Acao = acao, NumeroArquivoRemessa = 7 };
        var conta = remessa.BoletoContaBancaria;
        conta.CodigoBancoCorrespondente = 237;
        conta.Agencia = "1234";
        conta.Conta = "1234567";
        conta.CarteiraPadrao = "09";
        remessa.BoletoBeneficiario.Nome = "Beneficiário Teste";
        remessa.BoletoBeneficiario.CPFCNPJ = "12345678000195";
        foreach (var boleto in boletos)
            remessa.AdicionarBoleto(boleto);
        remessa.ArquivoRemessa = Path.Combine(_pasta, "remessa.rem");
        remessa.ImpressaoArquivoBoletoHtml = Path.Combine(_pasta, "boletos.html");
        remessa.ImpressaoArquivoBoletoPdf = Path.Combine(_pasta, "boletos.pdf");
        return remessa;
    }

    /// <summary>
    /// Splitting on CRLF with RemoveEmptyEntries means a trailing line break adds no empty line to
    /// the count.
    /// </summary>
    private string[] Linhas(MetodosBoletoProcessarRemessa remessa) =>
        File.ReadAllText(remessa.ArquivoRemessa).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);

    [Fact]
    public void Acao0PreencheRetornoBoletosSemGravarArquivo()
    {
        var anterior = Boleto("2");
        // One day before 22/02/2025, so this slip hits the top of the due-date factor range.
        anterior.DataVencimento = new DateTime(2025, 2, 21);
        var remessa = Remessa(0, Boleto("1"), anterior);
        remessa.GerarBoletos();

        var boleto = remessa.RetornoBoletos[0];
        // Carteira "09", nosso número "1" padded to 11 digits, then its check digit "1".
        Assert.Equal("09/00000000001-1", boleto.NossoNumeroFormatado);
        // Traced: 237 bank, 9 currency, 1 check digit, factor 1677 (1000 on 22/02/2025 plus 677
        // days to 31/12/2026), 0000010000 for 100.00, then agency 1234, carteira 09, nosso número
        // 00000000001, account 1234567 and 0.
        Assert.Equal("23791167700000100001234090000000000112345670", boleto.CodigoBarra.CodigoDeBarras);
        // The same data reordered into the typed line: the free field is split across three
        // groups, each with its own digit, then the general check digit 1 and factor plus value
        // 16770000010000 at the end.
        Assert.Equal("23791.23405 90000.000001 01123.456707 1 16770000010000", boleto.CodigoBarra.LinhaDigitavel);
        // Resto 1 no módulo 11 dá "P"; o fator conta de 1997 até o recomeço em 22/02/2025.
        Assert.Equal("P", remessa.RetornoBoletos[1].NossoNumeroDV);
        Assert.Equal(9999, remessa.RetornoBoletos[1].CodigoBarra.FatorVencimento);
        // Acao 0 only fills RetornoBoletos, so the folder must stay empty.
        Assert.Empty(Directory.GetFiles(_pasta));
    }

    [Fact]
    public void Acao1GravaCnab400()
    {
        var remessa = Remessa(1, Boleto("1"), Boleto("2"));
        // 1 is CNAB400 in TipoArquivo.
        remessa.TipoArquivoRemessa = 1;
        remessa.GerarBoletos();

        var linhas = Linhas(remessa);
        // Header, one detail per slip, and the trailer.
        Assert.Equal(4, linhas.Length);
        Assert.All(linhas, linha => Assert.Equal(400, linha.Length));
        Assert.StartsWith("01REMESSA", linhas[0]);
        Assert.Equal("0000007", linhas[0].Substring(110, 7));
        // Positions 71-82 hold the 11-digit nosso número and its check digit; "2" gets "P".
        Assert.Equal("000000000011", linhas[1].Substring(70, 12));
        Assert.Equal("00000000002P", linhas[2].Substring(70, 12));
        Assert.StartsWith("9", linhas[3]);
        // The last six characters, positions 395-400, number the records 1 to 4.
        Assert.Equal(new[] { 1, 2, 3, 4 }, linhas.Select(linha => int.Parse(linha.Substring(394))));
    }

    [Fact]
    public void Acao1GravaCnab240ComSegmentoRParaMulta()
    {
        var comMulta = Boleto("2");
        // Multa code 2 with 2% is meant to make this slip the only one with a segment R.
        comMulta.TipoCodigoMulta = 2;
        comMulta.PercentualMulta = 2m;
        var remessa = Remessa(1, Boleto("1"), comMulta);
        // 0 is CNAB240 in TipoArquivo.
        remessa.TipoArquivoRemessa = 0;
        remessa.GerarBoletos();

        var linhas = Linhas(remessa);
        // File header, lot header, P and Q for the first slip, P, Q and R for the second, lot
        // trailer and file trailer.
        Assert.Equal(9, linhas.Length);
        Assert.All(linhas, linha => Assert.Equal(240, linha.Length));
        // Position 8 is the record type: 0 file header, 1 lot header, 3 detail, 5 lot trailer, 9
        // file trailer.
        Assert.Equal("013333359", string.Concat(linhas.Select(linha => linha[7])));
        Assert.Equal("PQPQR", string.Concat(linhas.Skip(2).Take(5).Select(linha => linha[13])));
        // Positions 9-13 number the segments within the lot, 1 to 5.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, linhas.Skip(2).Take(5).Select(linha => int.Parse(linha.Substring(8, 5))));
        Assert.Equal("000000000011", linhas[2].Substring(45, 12));
        Assert.Equal("00000000002P", linhas[4].Substring(45, 12));
        Assert.Equal("2", linhas[6].Substring(65, 1));
        // Positions 75-89 hold 2% with two implied decimals, so 200.
        Assert.Equal(200, int.Parse(linhas[6].Substring(74, 15)));
        // The lot counts 7 records: its header, five segments and its trailer.
        Assert.Equal(7, int.Parse(linhas[7].Substring(17, 6)));
        Assert.Equal(9, int.Parse(linhas[8].Substring(23, 6)));
    }

    [Theory]
    [InlineData("banco", "Banco 1 não implementado")]
    [InlineData("agencia", "Agência")]
    [InlineData("nenhum", "Nenhum Boleto informado")]
    [InlineData("nossoNumero", "Nosso Número")]
    [InlineData("valor", "Valor do título")]
    [InlineData("nome", "Nome do pagador")]
    [InlineData("cpf", "CPF/CNPJ do pagador")]
    public void DadoInvalidoLancaMensagemSemGravarArquivoNemTrocarRetornoBoletos(string caso, string mensagem)
    {
        var boleto = Boleto("1");
        var remessa = Remessa(1, caso == "nenhum" ? new MetodosBoleto[0] : new[] { boleto });
        var anteriores = new MetodosBoleto[0];
        // A distinct empty array, so Assert.Same can prove that a failed call leaves
        // RetornoBoletos untouched.
        remessa.RetornoBoletos = anteriores;
        switch (caso)
        {
            case "banco": remessa.BoletoContaBancaria.CodigoBancoCorrespondente = 1; break;
            // Five digits, one more than the four this test expects an agency to allow.
            case "agencia": remessa.BoletoContaBancaria.Agencia = "12345"; break;
            case "nossoNumero": boleto.NossoNumero = "123456789012"; break;
            case "valor": boleto.ValorTitulo = 0; break;
            case "nome": boleto.Pagador.Nome = ""; break;
            case "cpf": boleto.Pagador.CPFCNPJ = ""; break;
        }

        // xUnit's Assert.Throws matches the exact type, so a subclass of Exception would fail the
        // test.
        var erro = Assert.Throws<Exception>(() => remessa.GerarBoletos());
        Assert.Contains(mensagem, erro.Message);
        Assert.False(File.Exists(remessa.ArquivoRemessa));
        Assert.Same(anteriores, remessa.RetornoBoletos);
    }

    [Fact]
    public void Acao2GravaHtmlEPdfComUmaPaginaPorBoleto()
    {
        var remessa = Remessa(2, Boleto("1"), Boleto("2"));
        remessa.GerarBoletos();

        var html = File.ReadAllText(remessa.ImpressaoArquivoBoletoHtml);
        Assert.All(remessa.RetornoBoletos, boleto => Assert.Contains(boleto.CodigoBarra.LinhaDigitavel, html));
        Assert.Contains("Cobrar juros apos o vencimento", html);
        // Latin1 maps every byte to one char, so the binary PDF can be read as text and searched.
        var pdf = File.ReadAllText(remessa.ImpressaoArquivoBoletoPdf, Encoding.Latin1);
        Assert.StartsWith("%PDF", pdf);
        // The negative lookahead counts page objects but not the /Pages tree node; two slips must
        // give two pages.
        Assert.Equal(2, Regex.Matches(pdf, @"/Type\s*/Page(?!s)").Count);

        // Writes to the same file names as the first remittance, overwriting them, so the check
        // reads only the run with OcultarInstrucoes set.
        var oculta = Remessa(2, Boleto("1"));
        oculta.BoletoImpressao.OcultarInstrucoes = true;
        oculta.GerarBoletos();
        Assert.DoesNotContain("Cobrar juros", File.ReadAllText(oculta.ImpressaoArquivoBoletoHtml));
    }

    [Fact]
    public void Acao2AbreOPdfComOProgramaDoSistemaQuandoPedido()
    {
        // Um xdg-open de teste anota o arquivo que recebe.
        var anotado = Path.Combine(_pasta, "aberto.txt");
        var programa = Path.Combine(Directory.CreateDirectory(Path.Combine(_pasta, "bin")).FullName, "xdg-open");
        // The script writes to a .tmp file and renames it, so the polling loop never sees a
        // half-written path.
        File.WriteAllText(programa, $"#!/bin/sh\necho \"$1\" > {anotado}.tmp && mv {anotado}.tmp {anotado}\n");
        File.SetUnixFileMode(programa, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH");
        // The fake directory goes first on PATH, so it wins over any installed xdg-open.
        Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(programa) + ":" + path);
        try
        {
            var remessa = Remessa(2, Boleto("1"));
            remessa.ImpressaoExecutarArquivoPDF = true;
            remessa.GerarBoletos();
            // Waits up to 50 × 100 ms, five seconds, because the test cannot rely on the file
            // existing as soon as GerarBoletos returns.
            for (var i = 0; i < 50 && !File.Exists(anotado); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Equal(remessa.ImpressaoArquivoBoletoPdf, File.ReadAllText(anotado).Trim());
        }
        finally
        {
            // PATH is process-wide, so it is restored even when an assertion fails.
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }
}
