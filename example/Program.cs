// Does the Visual FoxPro program's part: fills the COM classes, calls them and prints what they return.
//   <acao> <tipoArquivo> <pasta>   GerarBoletos with two Bradesco slips (Acao 1 remessa, 2 impressão)
//   retorno <arquivo> <0|1>        ProcessarArquivoRetorno (0-CNAB240, 1-CNAB400)
using System;
using System.IO;
using MetodosBoletosNetCoreVFP;

// Any exception, including a FormatException from int.Parse on a non-numeric argument, lands in
// the catch below, so the run ends with exit code 1 and only the message on standard error.
try
{
    // The literal "retorno" is tested first, because otherwise "retorno x 1" would take the
    // numeric branch and fail in int.Parse. Both forms need exactly three arguments, and any other
    // count reaches the usage exception.
    if (args.Length == 3 && args[0] == "retorno")
        Retorno(args[1], int.Parse(args[2]));
    else if (args.Length == 3)
        Remessa(int.Parse(args[0]), int.Parse(args[1]), args[2]);
    else
        throw new Exception("Uso: <acao> <tipoArquivo> <pasta> | retorno <arquivo> <0|1>");
    return 0;
}
catch (Exception ex)
{
    Console.Error.WriteLine(ex.Message);
    return 1;
}

// Both flows call this, so remittance and return use the same bank, agency, account and carteira.
// CarteiraPadrao stays the string "09" so its leading zero survives.
static void ContaBradesco(MetodosBoletoContaBancaria conta)
{
    conta.CodigoBancoCorrespondente = 237;
    conta.Agencia = "1234";
    conta.DigitoAgencia = "5";
    conta.Conta = "1234567";
    conta.DigitoConta = "8";
    conta.CarteiraPadrao = "09";
    conta.TipoCarteiraPadrao = 1;
    conta.TipoFormaCadastramento = 1;
    conta.TipoImpressaoBoleto = 2;
}

// The two slips are added first. Then the action, file type, sequence number and output paths are
// set, and GerarBoletos runs last.
static void Remessa(int acao, int tipoArquivo, string pasta)
{
    var remessa = new MetodosBoletoProcessarRemessa();
    ContaBradesco(remessa.BoletoContaBancaria);
    var beneficiario = remessa.BoletoBeneficiario;
    beneficiario.CPFCNPJ = "12345678000195";
    beneficiario.Codigo = "4567890";
    beneficiario.Nome = "Comércio São João Ltda";
    beneficiario.MostrarCNPJnoBoleto = true;
    beneficiario.Endereco.LogradouroEndereco = "Rua das Flores";
    beneficiario.Endereco.LogradouroNumero = "100";
    beneficiario.Endereco.Bairro = "Centro";
    beneficiario.Endereco.Cidade = "Osasco";
    beneficiario.Endereco.UF = "SP";
    beneficiario.Endereco.CEP = "06029900";

    // Worked values: i = 1 gives nosso número "1", document NF1, due 31/12/2026 and 100.00. i = 2
    // gives "2", NF2, 31/01/2027 and 200.00, because AddMonths(1) from 31 December keeps day 31 in
    // January.
    for (var i = 1; i <= 2; i++)
    {
        var boleto = remessa.CriarBoleto();
        boleto.NossoNumero = i.ToString();
        boleto.NumeroDocumento = "NF" + i;
        boleto.DataEmissao = new DateTime(2026, 12, 1);
        boleto.DataProcessamento = new DateTime(2026, 12, 1);
        boleto.DataVencimento = new DateTime(2026, 12, 31).AddMonths(i - 1);
        boleto.ValorTitulo = 100m * i;
        boleto.EspecieDocumento = 2;
        boleto.TipoCarteira = 1;
        boleto.Aceite = "N";
        boleto.TipoMoeda = 9;
        boleto.TipoJuros = 1;
        boleto.ValorJurosDia = 0.10m;
        boleto.ImprimirMensagemInstrucao = true;
        boleto.MensagemInstrucoesCaixa = "Após o vencimento cobrar R$ 0,10 por dia de atraso.";
        boleto.Pagador.Nome = "José da Conceição";
        boleto.Pagador.CPFCNPJ = "12345678909";
        boleto.Pagador.Endereco.LogradouroEndereco = "Avenida Paulista";
        boleto.Pagador.Endereco.LogradouroNumero = "1000";
        boleto.Pagador.Endereco.Bairro = "Bela Vista";
        boleto.Pagador.Endereco.Cidade = "São Paulo";
        boleto.Pagador.Endereco.UF = "SP";
        boleto.Pagador.Endereco.CEP = "01310100";
        remessa.AdicionarBoleto(boleto);
    }

    // CreateDirectory does nothing when the folder already exists. It makes sure the three paths
    // below point into an existing folder before GerarBoletos is called.
    Directory.CreateDirectory(pasta);
    remessa.Acao = acao;
    remessa.TipoArquivoRemessa = tipoArquivo;
    remessa.NumeroArquivoRemessa = 1;
    remessa.ArquivoRemessa = Path.Combine(pasta, "remessa.rem");
    remessa.ImpressaoArquivoBoletoHtml = Path.Combine(pasta, "boletos.html");
    remessa.ImpressaoArquivoBoletoPdf = Path.Combine(pasta, "boletos.pdf");
    remessa.GerarBoletos();
    foreach (var boleto in remessa.RetornoBoletos)
        Console.WriteLine($"{boleto.NossoNumeroFormatado}  {boleto.CodigoBarra.LinhaDigitavel}");
}

static void Retorno(string arquivo, int tipoArquivo)
{
    var retorno = new MetodosBoletoProcessarRetorno();
    ContaBradesco(retorno.BoletoContaBancaria);
    retorno.ArquivoRetorno = arquivo;
    retorno.TipoArquivoRetorno = tipoArquivo;
    retorno.ProcessarArquivoRetorno();
    Console.WriteLine($"Banco {retorno.NumeroBanco}, agência {retorno.CodigoaAgencia}, {retorno.NumeroOcorrenciasCobranca} ocorrência(s)");
    // Indexes OcorrenciasCobranca from 0 to NumeroOcorrenciasCobranca - 1, so the count must not
    // exceed the collection's length. With zero occurrences only the summary line prints.
    for (var i = 0; i < retorno.NumeroOcorrenciasCobranca; i++)
    {
        var boleto = retorno.OcorrenciasCobranca[i].Boleto;
        // The "0.00" format uses the current culture's decimal separator, so 1234.5 prints as
        // 1234,50 under pt-BR. A DataCredito that was never set prints as 01/01/0001.
        Console.WriteLine($"{boleto.NossoNumeroFormatado}  {boleto.CodigoOcorrenciaAuxiliar} {boleto.DescricaoOcorrencia}  " +
            $"pago {boleto.ValorPago:0.00}  crédito {boleto.DataCredito:dd/MM/yyyy}");
    }
}
