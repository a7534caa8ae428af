/*
 * Tests build fixed-width return files (400 and 240 columns) in temporary files and point a
 * MetodosBoletoProcessarRetorno, set up for bank 237, at them. Each test then runs
 * ProcessarArquivoRetorno and checks the parsed occurrences, or checks the exception message for
 * bad input. The helpers are used in order: Registro lays out one record, Arquivo writes the
 * records to disk, and Retorno configures the processor with the file path and type.
 */
using System;
using System.IO;
using System.Linq;
using MetodosBoletosNetCoreVFP;
using Xunit;

public class RetornoTests
{
    // Um registro de tamanho fixo com os campos nas posições do leiaute (a primeira é 1).
    private static string Registro(int tamanho, params (int posicao, string valor)[] campos)
    {
        // Starting from spaces keeps every position not given as a field blank, and the record
        // length is exactly tamanho.
        var linha = new string(' ', tamanho).ToCharArray();
        foreach (var (posicao, valor) in campos)
            valor.CopyTo(0, linha, posicao - 1, valor.Length);
        return new string(linha);
    }

    private static string Arquivo(params string[] linhas)
    {
        // GetTempFileName creates an empty file with a unique name. These tests never delete it.
        var arquivo = Path.GetTempFileName();
        // The trailing CRLF also ends the last record, so every line has the same terminator.
        File.WriteAllText(arquivo, string.Join("\r\n", linhas) + "\r\n");
        return arquivo;
    }

    private static MetodosBoletoProcessarRetorno Retorno(string arquivo, int tipoArquivo)
    {
        // The tests pass 1 with 400-column files and 0 with 240-column files. The theory expects 2
        // to be rejected.
        var retorno = new MetodosBoletoProcessarRetorno { ArquivoRetorno = arquivo, TipoArquivoRetorno = tipoArquivo };
        // The bank code 237 matches the headers of the valid files, while the invalid-file case
        // uses a header starting with 341.
        retorno.BoletoContaBancaria.CodigoBancoCorrespondente = 237;
        retorno.BoletoContaBancaria.Agencia = "1234";
        retorno.BoletoContaBancaria.Conta = "1234567";
        retorno.BoletoContaBancaria.CarteiraPadrao = "09";
        return retorno;
    }

    [Fact]
    public void LeCnab400ComLiquidacaoEEntradaConfirmada()
    {
        // The same header is reused for the three files processed by this test.
        var cabecalho = Registro(400, (1, "02RETORNO01COBRANCA"), (77, "237BRADESCO"));
        var retorno = Retorno(Arquivo(
            cabecalho,
            Registro(400, (1, "1"), (22, "009"), (71, "000000000011"), (109, "06150127NF1"), (147, "311226000000001000023701234"),
                (176, "0000000000150"), (254, "0000000010000"), (296, "160127"), (319, "00")),
            Registro(400, (1, "1"), (22, "006"), (71, "00000000002P"), (109, "02021226NF2"), (147, "3101270000000020000")),
            Registro(400, (1, "9"))), 1);
        // With this flag the expected prefixes follow each record's own value at column 22 (009
        // gives 09, 006 gives 06) instead of CarteiraPadrao.
        retorno.VariasCarteiras = true;
        retorno.ProcessarArquivoRetorno();

        Assert.Equal((237, "1234", 2), (retorno.NumeroBanco, retorno.CodigoaAgencia, retorno.NumeroOcorrenciasCobranca));
        var liquidado = retorno.OcorrenciasCobranca[0].Boleto;
        Assert.Equal(("09/00000000001-1", "06", "Liquidação Normal", "NF1"),
            (liquidado.NossoNumeroFormatado, liquidado.CodigoOcorrenciaAuxiliar, liquidado.DescricaoOcorrencia, liquidado.NumeroDocumento));
        // 98.5 is the paid 100 minus the 1.5 in fees.
        Assert.Equal((100m, 1.5m, 98.5m, new DateTime(2027, 1, 16)),
            (liquidado.ValorPago, liquidado.ValorTarifas, liquidado.ValorPagoCredito, liquidado.DataCredito));
        var entrada = retorno.OcorrenciasCobranca[1].Boleto;
        Assert.Equal(("06/00000000002-P", "02", "Entrada Confirmada", 200m),
            (entrada.NossoNumeroFormatado, entrada.CodigoOcorrenciaAuxiliar, entrada.DescricaoOcorrencia, entrada.ValorTitulo));
        // Sem data de crédito no arquivo, vale a data da ocorrência.
        Assert.Equal(new DateTime(2026, 12, 2), entrada.DataCredito);

        // Um segundo arquivo no mesmo objeto traz só as suas ocorrências; um vazio, nenhuma.
        retorno.ArquivoRetorno = Arquivo(cabecalho,
            Registro(400, (1, "1"), (22, "009"), (71, "00000000003"), (109, "02021226NF3"), (147, "3101270000000030000")),
            Registro(400, (1, "9")));
        // Reprocessing on the same object must replace the earlier occurrences, not append to
        // them.
        retorno.ProcessarArquivoRetorno();
        Assert.Equal((1, "NF3"), (retorno.NumeroOcorrenciasCobranca, retorno.OcorrenciasCobranca.Single().Boleto.NumeroDocumento));
        retorno.ArquivoRetorno = Arquivo(cabecalho, Registro(400, (1, "9")));
        retorno.ProcessarArquivoRetorno();
        // A file with no detail records leaves the collection null rather than empty.
        Assert.Equal((0, null), (retorno.NumeroOcorrenciasCobranca, retorno.OcorrenciasCobranca));
    }

    [Fact]
    public void LeCnab240ComSegmentosTEU()
    {
        // The T and U segments of one title must merge into a single occurrence.
        var retorno = Retorno(Arquivo(
            Registro(240, (1, "23700000"), (143, "2")),
            Registro(240, (1, "23700011")),
            Registro(240, (1, "2370001300001T 06"), (38, "009"), (46, "00000000002P1NF2"), (74, "310120270000000000200002370123405"),
                (133, "1000012345678909PAGADOR TESTE"), (199, "000000000000150")),
            Registro(240, (1, "2370001300002U 06"), (18, "000000000000100"), (78, "000000000020100000000000019950"),
                (138, "3001202731012027")),
            Registro(240, (1, "23700015")),
            Registro(240, (1, "23799999"))), 0);
        retorno.ProcessarArquivoRetorno();

        Assert.Equal(1, retorno.NumeroOcorrenciasCobranca);
        var boleto = retorno.OcorrenciasCobranca[0].Boleto;
        Assert.Equal(("09/00000000002-P", "06", "Liquidação Normal", 200m, "12345678909"),
            (boleto.NossoNumeroFormatado, boleto.CodigoOcorrenciaAuxiliar, boleto.DescricaoOcorrencia, boleto.ValorTitulo, boleto.Pagador.CPFCNPJ));
        // The credited 199.5 is the paid 201 minus 1.5.
        Assert.Equal((201m, 199.5m, 1m, new DateTime(2027, 1, 30), new DateTime(2027, 1, 31)),
            (boleto.ValorPago, boleto.ValorPagoCredito, boleto.ValorJurosDia, boleto.DataProcessamento, boleto.DataCredito));
    }

    [Theory]
    [InlineData("ausente", 1, "Arquivo de Retorno não encontrado.")]
    [InlineData("tipo", 2, "Tipo Arquivo de Retorno inválido")]
    [InlineData("outroBanco", 1, "não é um arquivo de retorno")]
    public void ArquivoInvalidoLancaMensagem(string caso, int tipoArquivo, string mensagem)
    {
        // A random name in the temp folder gives a path with no file behind it.
        var arquivo = caso == "ausente" ? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))
            : Arquivo(Registro(400, (1, "02RETORNO01COBRANCA"), (77, "341ITAU")));
        // Assert.Throws matches the exact type Exception, not a derived one.
        var erro = Assert.Throws<Exception>(() => Retorno(arquivo, tipoArquivo).ProcessarArquivoRetorno());
        Assert.Contains(mensagem, erro.Message);
    }
}
