/*
 * Turns boletos supplied by a COM client into BoletoNetCore objects, then either writes a
 * remittance file or renders them to HTML and PDF. The caller fills the account, beneficiary and
 * print settings through the properties, creates boletos with CriarBoleto, queues them with
 * AdicionarBoleto, and then calls GerarBoletos. GerarBoletos builds the bank and beneficiary,
 * converts and validates each queued boleto, and copies the numbers the library computed back into
 * the caller's objects. It then acts on Acao by writing through ArquivoRemessa or calling
 * ImprimirBoletos. The bank instance and the queued list are instance state shared across these
 * calls.
 */
using BoletoNetCore;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Wkhtmltopdf.NetCore;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MetodosBoletosNetCoreVFP
{
    /// <summary>
    /// The COM attributes register the class under its ProgId and, with AutoDual, expose its public
    /// properties and methods through a generated dual interface. That is why settings are plain
    /// int, bool and string properties and why enum values arrive as integers.
    /// </summary>
    [Description("Gerar Arquivio de Remessa e Impressão de Boletos")]
    [ProgId("MetodosBoletosNetCoreVFP.MetodosBoletoProcessarRemessa")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class MetodosBoletoProcessarRemessa
    {
        #region Atributos Privados

        /// <summary>
        /// Set by GerarBoletos on every call, before the empty-list check, so it is replaced even
        /// when that call then throws.
        /// </summary>
        private IBanco _banco;
        private int _acao;
        private bool _impressaoExecutarArquivoPDF;
        private string _urlLogoBeneficiario;
        private bool _converterLinhaDigitalParaImagem;
        private string _arquivoRemessa;
        private int _tipoArquivoRemessa;
        private int _numeroArquivoRemessa;
        private string _arquivoRetorno;
        private string _arquivoImpressaoBoletoHtml;
        private string _arquivoImpressaoBoletoPdf;
        /// <summary>
        /// Filled only by AdicionarBoleto and never cleared in this class, so boletos queued before
        /// one GerarBoletos call are converted again by the next one.
        /// </summary>
        private List<MetodosBoleto> metodosBoletos = new List<MetodosBoleto>();
        private MetodosBoletoContaBancaria _ContaBancaria = new MetodosBoletoContaBancaria();
        private MetodosBoletoBeneficiario _metodosBoletoBeneficiario = new MetodosBoletoBeneficiario();
        private MetodosBoletoImpressao _metodosBoletoImpressao = new MetodosBoletoImpressao();

        #endregion

        #region Propriedades Públicas
        
        /// <summary>
        /// GerarBoletos compares this with 1 and 2 only. Any other value still converts and
        /// validates the boletos and fills RetornoBoletos, but writes no file and prints nothing.
        /// </summary>
        [Description("Ação = 1-Gerar Arquivo de Remessa, 2-Imprimir")]
        public int Acao { 
            get { return _acao; }
            set { _acao = value; }
        }
        /// <summary>
        /// When true, ImprimirBoletos opens the finished PDF with the program the operating system
        /// associates with PDF files.
        /// </summary>
        public bool ImpressaoExecutarArquivoPDF
        {
            get { return _impressaoExecutarArquivoPDF; }
            set { _impressaoExecutarArquivoPDF = value; }
        }
        /// <summary>
        /// Passed as the last argument of MontaHtmlEmbedded for every printed boleto.
        /// </summary>
        public string ImpressaoUrlLogoBeneficiario
        {
            get { return _urlLogoBeneficiario; }
            set { _urlLogoBeneficiario = value; }
        }
        /// <summary>
        /// Passed as the first argument of MontaHtmlEmbedded for every printed boleto.
        /// </summary>
        public bool ImpressaoConverterLinhaDigitalParaImagem
        {
            get { return _converterLinhaDigitalParaImagem; }
            set { _converterLinhaDigitalParaImagem = value; }
        }
        /// <summary>
        /// Path of the remittance file. It is opened with FileMode.Create, so an existing file at
        /// this path is overwritten.
        /// </summary>
        public string ArquivoRemessa
        {
            get { return _arquivoRemessa; }
            set { _arquivoRemessa = value; }
        }
        /// <summary>
        /// Cast straight to BoletoNetCore's TipoArquivo, so the integer must match that enum's
        /// underlying values.
        /// </summary>
        [Description("Tipo Arquivo de Remessa : 0-CNAB240, 1-CNAB400")]
        public int TipoArquivoRemessa
        {
            get { return _tipoArquivoRemessa; }
            set { _tipoArquivoRemessa = value; }
        }
        /// <summary>
        /// Handed unchanged to the ArquivoRemessa constructor as the file's sequence number.
        /// </summary>
        [Description("Numero do Arquivo de Remessa")]
        public int NumeroArquivoRemessa
        {
            get { return _numeroArquivoRemessa; }
            set { _numeroArquivoRemessa = value; }
        }
        public string ArquivoRetorno
        {
            get { return _arquivoRetorno; }
            set { _arquivoRetorno = value; }
        }
        /// <summary>
        /// Both print outputs overwrite existing files: the HTML through File.WriteAllText and the
        /// PDF through FileMode.Create.
        /// </summary>
        public string ImpressaoArquivoBoletoHtml
        {
            get { return _arquivoImpressaoBoletoHtml; }
            set { _arquivoImpressaoBoletoHtml = value; }
        }
        public string ImpressaoArquivoBoletoPdf
        {
            get { return _arquivoImpressaoBoletoPdf; }
            set { _arquivoImpressaoBoletoPdf = value; }
        }
        /// <summary>
        /// Read field by field when GerarBoletos builds the library ContaBancaria. Its integer type
        /// codes are cast to the library enums there, and CodigoBancoCorrespondente selects the
        /// bank.
        /// </summary>
        [Description("Conta Bancária")]
        public MetodosBoletoContaBancaria BoletoContaBancaria
        {
            get { return _ContaBancaria; }
            set { _ContaBancaria = value; }
        }
        [Description("Beneficiario")]
        public MetodosBoletoBeneficiario BoletoBeneficiario
        {
            get { return _metodosBoletoBeneficiario; }
            set { _metodosBoletoBeneficiario = value; }
        }
        [Description("Impressão")]
        public MetodosBoletoImpressao BoletoImpressao
        {
            get { return _metodosBoletoImpressao; }
            set { _metodosBoletoImpressao = value; }
        }
        /// <summary>
        /// Null until a GerarBoletos call gets through its loop. Afterwards it holds the same
        /// MetodosBoleto instances that were queued, now carrying the nosso número and barcode
        /// values the library produced.
        /// </summary>
        public MetodosBoleto[] RetornoBoletos { get; set; }

        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Returns a new, unqueued instance; it is converted only after it has been passed to
        /// AdicionarBoleto.
        /// </summary>
        public MetodosBoleto CriarBoleto()
        {
            return new MetodosBoleto();
        }
        public void AdicionarBoleto(MetodosBoleto metodosBoletoBoleto)
        {
            metodosBoletos.Add(metodosBoletoBoleto);
        }
        /// <summary>
        /// Builds the account and bank first, fails if nothing is queued, converts each queued
        /// boleto, then acts on Acao. An exception from ValidarDados stops the loop, so
        /// RetornoBoletos keeps its earlier value and no file is written.
        /// </summary>
        public void GerarBoletos()
        {
            var contaBancaria = new ContaBancaria()
            {
                Agencia = _ContaBancaria.Agencia,
                DigitoAgencia = _ContaBancaria.DigitoAgencia,
                Conta = _ContaBancaria.Conta,
                DigitoConta = _ContaBancaria.DigitoConta,
                CarteiraPadrao = _ContaBancaria.CarteiraPadrao,
                VariacaoCarteiraPadrao = _ContaBancaria.VariacaoCarteiraPadrao,
                TipoCarteiraPadrao = (TipoCarteira)_ContaBancaria.TipoCarteiraPadrao,
                TipoFormaCadastramento = (TipoFormaCadastramento)_ContaBancaria.TipoFormaCadastramento,
                TipoImpressaoBoleto = (TipoImpressaoBoleto)_ContaBancaria.TipoImpressaoBoleto

            };
            // Banco.Instancia picks the bank implementation from the integer code. Every Boleto
            // below is built against this instance, so that bank's rules shape the computed
            // numbers.
            _banco = Banco.Instancia(_ContaBancaria.CodigoBancoCorrespondente);

            _banco.Beneficiario = new Beneficiario()
            {
                CPFCNPJ = _metodosBoletoBeneficiario.CPFCNPJ,
                Codigo = _metodosBoletoBeneficiario.Codigo,
                CodigoDV = _metodosBoletoBeneficiario.CodigoDV,
                CodigoTransmissao = _metodosBoletoBeneficiario.CodigoTransmissao,
                ContaBancaria = contaBancaria,
                MostrarCNPJnoBoleto = _metodosBoletoBeneficiario.MostrarCNPJnoBoleto,
                Nome = _metodosBoletoBeneficiario.Nome,
                Endereco = new BoletoNetCore.Endereco()
                {
                    LogradouroEndereco = _metodosBoletoBeneficiario.Endereco.LogradouroEndereco,
                    LogradouroNumero = _metodosBoletoBeneficiario.Endereco.LogradouroNumero,
                    Bairro = _metodosBoletoBeneficiario.Endereco.Bairro,
                    CEP = _metodosBoletoBeneficiario.Endereco.CEP,
                    Cidade = _metodosBoletoBeneficiario.Endereco.Cidade,
                    UF = _metodosBoletoBeneficiario.Endereco.UF
                },
            };
            // Formats the beneficiary just assigned. It runs after Beneficiario is set and before
            // any boleto is built against this bank.
            _banco.FormataBeneficiario();

            // This check comes after the bank setup, so a bad bank code or bad beneficiary data
            // fails first even when the list is empty.
            if (!metodosBoletos.Any())
            {
                throw new Exception("Nenhum Boleto informado");
            }

            // The collection carries the bank, so the remittance writer and the printer both use
            // the same configured instance.
            var boletos = new Boletos
            {
                Banco = _banco
            };
            // Keeps the caller's objects in queue order. Each entry is the same reference as in
            // metodosBoletos, not a copy.
            List<MetodosBoleto> metodosBoletosRetorno = new List<MetodosBoleto>();
            foreach (var metodosBoleto in metodosBoletos)
            {
                // Each integer code from the COM side is cast directly to the matching
                // BoletoNetCore enum, so the numbers must equal that enum's underlying values.
                var boleto = new Boleto(_banco)
                {
                    DataEmissao = metodosBoleto.DataEmissao,
                    DataVencimento = metodosBoleto.DataVencimento,
                    DataProcessamento = metodosBoleto.DataProcessamento,
                    ValorTitulo = metodosBoleto.ValorTitulo,
                    NossoNumero = metodosBoleto.NossoNumero,
                    NumeroDocumento = metodosBoleto.NumeroDocumento,
                    NumeroControleParticipante = metodosBoleto.NumeroControleParticipante,
                    EspecieDocumento = (TipoEspecieDocumento)metodosBoleto.EspecieDocumento,
                    TipoCarteira = (TipoCarteira)metodosBoleto.TipoCarteira,
                    Carteira = metodosBoleto.Carteira,
                    VariacaoCarteira = metodosBoleto.VariacaoCarteira,
                    CarteiraImpressaoBoleto = metodosBoleto.CarteiraImpressaoBoleto,
                    Aceite = metodosBoleto.Aceite,
                    PercentualMulta = metodosBoleto.PercentualMulta,
                    ValorMulta = metodosBoleto.ValorMulta,
                    DataMulta = metodosBoleto.DataMulta,
                    TipoCodigoMulta = (BoletoNetCore.Enums.TipoCodigoMulta)metodosBoleto.TipoCodigoMulta,
                    PercentualJurosDia = metodosBoleto.PercentualJurosDia,
                    ValorJurosDia = metodosBoleto.ValorJurosDia,
                    DataJuros = metodosBoleto.DataJuros,
                    TipoJuros = (TipoJuros)metodosBoleto.TipoJuros,
                    CodigoProtesto = (TipoCodigoProtesto)metodosBoleto.CodigoProtesto,
                    DiasProtesto = metodosBoleto.DiasProtesto,
                    CodigoInstrucao1 = metodosBoleto.CodigoInstrucao1,
                    CodigoInstrucao2 = metodosBoleto.CodigoInstrucao2,
                    CodigoInstrucao3 = metodosBoleto.CodigoInstrucao3,
                    ComplementoInstrucao1 = metodosBoleto.ComplementoInstrucao1,
                    ComplementoInstrucao2 = metodosBoleto.ComplementoInstrucao2,
                    ComplementoInstrucao3 = metodosBoleto.ComplementoInstrucao3,
                    MensagemInstrucoesCaixa = metodosBoleto.MensagemInstrucoesCaixa,
                    MensagemInstrucoesCaixaFormatado = metodosBoleto.MensagemInstrucoesCaixaFormatado,
                    MensagemArquivoRemessa = metodosBoleto.MensagemArquivoRemessa,
                    MensagemLivre = metodosBoleto.MensagemLivre,
                    MensagemProtesto = metodosBoleto.MensagemProtesto,
                    ImprimirMensagemInstrucao = metodosBoleto.ImprimirMensagemInstrucao,
                    ImprimirValoresAuxiliares = metodosBoleto.ImprimirValoresAuxiliares,
                    TipoMoeda = (TipoMoeda)metodosBoleto.TipoMoeda,
                    ValorAbatimento = metodosBoleto.ValorAbatimento,
                    ValorDesconto = metodosBoleto.ValorDesconto,
                    ValorDesconto2 = metodosBoleto.ValorDesconto2,
                    ValorDesconto3 = metodosBoleto.ValorDesconto3,
                    DataDesconto = metodosBoleto.DataDesconto,
                    DataDesconto2 = metodosBoleto.DataDesconto2,
                    DataDesconto3 = metodosBoleto.DataDesconto3,

                    Pagador = new Pagador()
                    {
                        CPFCNPJ = metodosBoleto.Pagador.CPFCNPJ,
                        Nome = metodosBoleto.Pagador.Nome,
                        Observacoes = metodosBoleto.Pagador.Observacoes,
                        Endereco = new BoletoNetCore.Endereco()
                        {
                            LogradouroEndereco = metodosBoleto.Pagador.Endereco.LogradouroEndereco,
                            LogradouroNumero = metodosBoleto.Pagador.Endereco.LogradouroNumero,
                            Bairro = metodosBoleto.Pagador.Endereco.Bairro,
                            Cidade = metodosBoleto.Pagador.Endereco.Cidade,
                            UF = metodosBoleto.Pagador.Endereco.UF,
                            CEP = metodosBoleto.Pagador.Endereco.CEP

                        },
                    }
                };
                // The guarantor is built only when TemAvalista is true. Otherwise the caller's
                // Avalista is not read, and the boleto keeps whatever Avalista the Boleto
                // constructor gave it.
                if (metodosBoleto.TemAvalista)
                {
                    boleto.Avalista = new Pagador()
                    {
                        CPFCNPJ = metodosBoleto.Avalista.CPFCNPJ,
                        Nome = metodosBoleto.Avalista.Nome,
                        Observacoes = metodosBoleto.Avalista.Observacoes,
                        Endereco = new BoletoNetCore.Endereco()
                        {
                            LogradouroEndereco = metodosBoleto.Avalista.Endereco.LogradouroEndereco,
                            LogradouroNumero = metodosBoleto.Avalista.Endereco.LogradouroNumero,
                            Bairro = metodosBoleto.Avalista.Endereco.Bairro,
                            Cidade = metodosBoleto.Avalista.Endereco.Cidade,
                            UF = metodosBoleto.Avalista.Endereco.UF,
                            CEP = metodosBoleto.Avalista.Endereco.CEP

                        },
                    };
                }
                // Validation runs before the boleto joins the collection, so an invalid boleto
                // throws and is never added.
                boleto.ValidarDados();
                boletos.Add(boleto);
                // These reads follow ValidarDados, so they return whatever that call filled in or
                // formatted. Writing them back lets the COM client see the final nosso número, its
                // check digit and the barcode fields on its own objects.
                metodosBoleto.NossoNumero = boleto.NossoNumero;
                metodosBoleto.NossoNumeroDV = boleto.NossoNumeroDV;
                metodosBoleto.NossoNumeroFormatado = boleto.NossoNumeroFormatado;
                metodosBoleto.CodigoBarra.CodigoDeBarras = boleto.CodigoBarra.CodigoDeBarras;
                metodosBoleto.CodigoBarra.LinhaDigitavel = boleto.CodigoBarra.LinhaDigitavel;
                metodosBoleto.CodigoBarra.CodigoBanco = boleto.CodigoBarra.CodigoBanco;
                metodosBoleto.CodigoBarra.Moeda = boleto.CodigoBarra.Moeda;
                metodosBoleto.CodigoBarra.CampoLivre = boleto.CodigoBarra.CampoLivre;
                metodosBoleto.CodigoBarra.FatorVencimento = boleto.CodigoBarra.FatorVencimento;
                metodosBoleto.CodigoBarra.ValorDocumento = boleto.CodigoBarra.ValorDocumento;
                metodosBoleto.CodigoBarra.DigitoVerificador = boleto.CodigoBarra.DigitoVerificador;
                
                metodosBoletosRetorno.Add(metodosBoleto);
            }
            RetornoBoletos = metodosBoletosRetorno.ToArray();
            // Only 1 writes the remittance file, and only 2 prints.
            if (_acao == 1)   // Gerar Arquivo de Remessa
            {
                // The remittance type is cast from the integer, and the file number is passed as
                // given.
                var arquivoRemessa = new ArquivoRemessa(_banco, (TipoArquivo)_tipoArquivoRemessa, _numeroArquivoRemessa);

                // The using block closes the stream after the library writes, so the file is
                // complete when GerarBoletos returns.
                using (var fs = new FileStream(_arquivoRemessa, FileMode.Create))
                {
                    arquivoRemessa.GerarArquivoRemessa(boletos, fs);
                }
            }
            else if (_acao == 2)    // Imprimir
            {
                ImprimirBoletos(boletos);

            }
        }
        /// <summary>
        /// Public, so it can receive any Boletos collection, but it reads the print flags and
        /// output paths from this instance. RotativaConfiguration.Setup runs on each call, so the
        /// converter is configured before HtmlAsPdf is used. The method builds one HTML document
        /// holding every boleto, writes it to the HTML path, converts the same string to PDF and
        /// writes the PDF path.
        /// </summary>
        public void ImprimirBoletos(Boletos boletos)
        {
            // Renderização de PDF
            //============================================================================
            // Configurar Wkhtmltopdf.NetCore
            RotativaConfiguration.Setup("Rotativa"); // na raiz
            //=============================================================================
            string arquivoHTML = _arquivoImpressaoBoletoHtml;
            string arquivoPDF = _arquivoImpressaoBoletoPdf;

            try
            {
                // One builder gathers every boleto, so the HTML file and the PDF file each contain
                // the whole batch.
                StringBuilder sb = new StringBuilder();
                foreach (Boleto boleto in boletos)
                {

                    // A new BoletoBancario is made for each boleto, and each one gets the same
                    // display flags from BoletoImpressao, so all pages share one layout.
                    var boletoBancario = new BoletoNetCore.BoletoBancario();
                    boletoBancario.Boleto = boleto;
                    boletoBancario.FormatoCarne = _metodosBoletoImpressao.FormatoCarne;
                    boletoBancario.OcultarInstrucoes = _metodosBoletoImpressao.OcultarInstrucoes;
                    boletoBancario.MostrarComprovanteEntrega = _metodosBoletoImpressao.MostrarComprovanteEntrega;
                    boletoBancario.MostrarEnderecoBeneficiario = _metodosBoletoImpressao.MostrarEnderecoBeneficiario;
                    boletoBancario.ExibirDemonstrativo = _metodosBoletoImpressao.ExibirDemonstrativo;
                    boletoBancario.MostrarCodigoCarteira = _metodosBoletoImpressao.MostrarCodigoCarteira;
                    boletoBancario.MostrarComprovanteEntregaLivre = _metodosBoletoImpressao.MostrarComprovanteEntregaLivre;
                    boletoBancario.OcultarEnderecoPagador = _metodosBoletoImpressao.OcultarEnderecoPagador;
                    boletoBancario.OcultarReciboPagador = _metodosBoletoImpressao.OcultarReciboPagador;
                    boletoBancario.MostrarContraApresentacaoNaDataVencimento = _metodosBoletoImpressao.MostrarContraApresentacaoNaDataVencimento;
                    // The wrapper forces a page break after each boleto, so in the PDF every
                    // boleto starts on its own page.
                    sb.Append("<div style=\"page-break-after: always;\">");
                    // The arguments are ImpressaoConverterLinhaDigitalParaImagem, a fixed false,
                    // and the logo URL from ImpressaoUrlLogoBeneficiario.
                    sb.Append(boletoBancario.MontaHtmlEmbedded(_converterLinhaDigitalParaImagem, false, _urlLogoBeneficiario));
                    sb.Append("</div>");
                }
                string htmlBoletoCompleto = sb.ToString();

                //==========================
                //Salvar Arquivo Completo HTML
                File.WriteAllText(arquivoHTML, htmlBoletoCompleto);
                //==========================
                //Salvar Arquivo Completo PDF
                byte[] pdfBuffer = new HtmlAsPdf().GetPDF(htmlBoletoCompleto);
                // The PDF bytes come from the in-memory HTML string, not from the HTML file
                // written just above. FileMode.Create replaces any older file at the path.
                using (var fs = new FileStream(arquivoPDF, FileMode.Create))
                {
                    fs.Write(pdfBuffer, 0, pdfBuffer.Length);
                }

                // File.Exists is checked after the write, and the viewer is launched only when
                // ImpressaoExecutarArquivoPDF is true.
                if (File.Exists(arquivoPDF) && _impressaoExecutarArquivoPDF)
                {
                    // UseShellExecute must be true for a document path to open in its associated
                    // application. With it false, .NET tries to run the PDF path itself as an
                    // executable.
                    Process.Start(new ProcessStartInfo(arquivoPDF) { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                // Any failure in the block is rethrown as a plain Exception. It carries the inner
                // exception's message when there is one and the original message otherwise. For
                // example, an IOException with no inner exception passes on its own message.
                throw new Exception(ex.InnerException == null ? ex.Message : ex.InnerException.Message);
            }

        }

        #endregion
    }
}
