/*
 * Reads a bank return file with BoletoNetCore and exposes each record to a COM client as a
 * MetodosBoletoRetorno. The caller sets the file path, the file type, the several-portfolios flag,
 * the account and the beneficiary, then calls ProcessarArquivoRetorno. That method validates the
 * path and type, builds a bank instance with the beneficiary, parses the file, and copies the
 * first record's bank and agency into header properties. It then converts every record's bank,
 * account and boleto data into plain properties, turning enums into integers. The client reads the
 * results from OcorrenciasCobranca and NumeroOcorrenciasCobranca after the call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;

namespace MetodosBoletosNetCoreVFP
{
    /// <summary>
    /// Registered for COM under its ProgId with an AutoDual interface, so clients see the
    /// properties and ProcessarArquivoRetorno directly; enums cross that boundary as integers.
    /// </summary>
    [Description("Tratamento e Retorno de Boletos")]
    [ProgId("MetodosBoletosNetCoreVFP.MetodosBoletoProcessarRetorno")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class MetodosBoletoProcessarRetorno
    {
        #region Atributos Privados

        /// <summary>
        /// Rebuilt on every ProcessarArquivoRetorno call from the account's bank code and the
        /// beneficiary.
        /// </summary>
        private BoletoNetCore.IBanco _banco;
        private int _tipoArquivoRetorno;
        private string _arquivoRetorno;
        /// <summary>
        /// Forwarded as the third argument of the ArquivoRetorno constructor.
        /// </summary>
        private bool _variasCarteiras;
        private MetodosBoletoRetorno[] _ocorrenciasCobranca;
        private int _numeroOcorrenciasCobranca;
        /// <summary>
        /// This field and the three after it are filled from the first parsed record only. When a
        /// file has no records, they keep the values from an earlier call or their defaults.
        /// </summary>
        private int _numeroBanco;
        private string _digitoBanco;

        private string _codigoAgencia;
        private string _digitoAgencia;

        private MetodosBoletoContaBancaria _ContaBancaria = new MetodosBoletoContaBancaria();
        private MetodosBoletoBeneficiario _metodosBoletoCedente = new MetodosBoletoBeneficiario();
        private List<MetodosBoleto> metodosBoletos = new List<MetodosBoleto>();
        /// <summary>
        /// Cleared on each ProcessarArquivoRetorno call, so it holds only the last file's records.
        /// </summary>
        private List<MetodosBoletoRetorno> metodosBoletosRetorno = new List<MetodosBoletoRetorno>();

        #endregion

        #region Propriedades Públicas

        /// <summary>
        /// Only 0 and 1 pass the check in ProcessarArquivoRetorno. The value is then cast directly
        /// to TipoArquivo, so it must match that enum's underlying numbers.
        /// </summary>
        [Description("Tipo Arquivo de Retorno : 0-CNAB240, 1-CNAB400")]
        public int TipoArquivoRetorno
        {
            get { return _tipoArquivoRetorno; }
            set { _tipoArquivoRetorno = value; }
        }
        /// <summary>
        /// Must name an existing file, which is opened for reading only.
        /// </summary>
        public string ArquivoRetorno
        {
            get { return _arquivoRetorno; }
            set { _arquivoRetorno = value; }
        }
        /// <summary>
        /// Read to build the bank: CodigoBancoCorrespondente chooses the implementation, and the
        /// integer type codes are cast to library enums.
        /// </summary>
        [Description("Conta Bancária")]
        public MetodosBoletoContaBancaria BoletoContaBancaria
        {
            get { return _ContaBancaria; }
            set { _ContaBancaria = value; }
        }
        [Description("Cedente")]
        public MetodosBoletoBeneficiario BoletoBeneficiario
        {
            get { return _metodosBoletoCedente; }
            set { _metodosBoletoCedente = value; }
        }
        [Description("Várias Carteiras")]
        public bool VariasCarteiras
        {
            get { return _variasCarteiras; }
            set { _variasCarteiras = value; }
        }
        /// <summary>
        /// Replaced on each call; null when the file has no records.
        /// </summary>
        public MetodosBoletoRetorno[] OcorrenciasCobranca
        {
            get { return _ocorrenciasCobranca; }
            set { _ocorrenciasCobranca = value; }
        }
        /// <summary>
        /// Set to the record count after each completed parse and to 0 when there were none; the
        /// class itself never reads it.
        /// </summary>
        [Description("Número de Ocorrências de cobrança")]
        public int NumeroOcorrenciasCobranca
        {
            get { return _numeroOcorrenciasCobranca; }
            set { _numeroOcorrenciasCobranca = value; }
        }
        [Description("Número do Banco.")]
        public int NumeroBanco
        {
            get { return _numeroBanco; }
            set { _numeroBanco = value; }
        }
        [Description("Digito do Banco.")]
        public string DigitoBanco
        {
            get { return _digitoBanco; }
            set { _digitoBanco = value; }
        }
        [Description("Código da Agência.")]
        public string CodigoaAgencia
        {
            get { return _codigoAgencia; }
            set { _codigoAgencia = value; }
        }
        [Description("Digito da Agência.")]
        public string DigitoAgencia
        {
            get { return _digitoAgencia; }
            set { _digitoAgencia = value; }
        }
        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Fails on a missing file or an unknown type before building the bank, so in those cases
        /// nothing is parsed and no state changes. Otherwise each call overwrites the bank, the
        /// header properties and the results.
        /// </summary>
        public void ProcessarArquivoRetorno()
        {
            // Checked before the switch, so a missing file is reported even when the type is also
            // invalid.
            if (!File.Exists(_arquivoRetorno))
                throw new Exception("Arquivo de Retorno não encontrado.");

            // Cases 0 and 1 only confirm the value; the switch rejects anything else before the
            // file is opened.
            switch (_tipoArquivoRetorno)
            {
                case 0:
                    break;
                case 1:
                    break;
                default:
                    throw new Exception("Tipo Arquivo de Retorno inválido (0-CNAB240, 1-CNAB400).");
            }

            // The library account built here is attached to the beneficiary below, with the
            // integer type codes cast to the library enums.
            var contaBancaria = new BoletoNetCore.ContaBancaria()
            {
                Agencia = _ContaBancaria.Agencia,
                DigitoAgencia = _ContaBancaria.DigitoAgencia,
                Conta = _ContaBancaria.Conta,
                DigitoConta = _ContaBancaria.DigitoConta,
                CarteiraPadrao = _ContaBancaria.CarteiraPadrao,
                TipoCarteiraPadrao = (BoletoNetCore.TipoCarteira)_ContaBancaria.TipoCarteiraPadrao,
                TipoFormaCadastramento = (BoletoNetCore.TipoFormaCadastramento)_ContaBancaria.TipoFormaCadastramento,
                TipoImpressaoBoleto = (BoletoNetCore.TipoImpressaoBoleto)_ContaBancaria.TipoImpressaoBoleto

            };
            // The bank code chooses which BoletoNetCore bank implementation reads the file layout.
            _banco = BoletoNetCore.Banco.Instancia(_ContaBancaria.CodigoBancoCorrespondente);

            _banco.Beneficiario = new BoletoNetCore.Beneficiario()
            {
                CPFCNPJ = _metodosBoletoCedente.CPFCNPJ,
                Codigo = _metodosBoletoCedente.Codigo,
                CodigoDV = _metodosBoletoCedente.CodigoDV,
                ContaBancaria = contaBancaria,
                MostrarCNPJnoBoleto = _metodosBoletoCedente.MostrarCNPJnoBoleto,
                Nome = _metodosBoletoCedente.Nome,
                Endereco = new BoletoNetCore.Endereco()
                {
                    LogradouroEndereco = _metodosBoletoCedente.Endereco.LogradouroEndereco,
                    LogradouroNumero = _metodosBoletoCedente.Endereco.LogradouroNumero,
                    Bairro = _metodosBoletoCedente.Endereco.Bairro,
                    CEP = _metodosBoletoCedente.Endereco.CEP,
                    Cidade = _metodosBoletoCedente.Endereco.Cidade,
                    UF = _metodosBoletoCedente.Endereco.UF

                }
            };
            // Formats the beneficiary after it is assigned and before the parser is created with
            // this bank.
            _banco.FormataBeneficiario();

            // ler arquivo retorno
            var arquivoRetorno = new BoletoNetCore.ArquivoRetorno(_banco, (BoletoNetCore.TipoArquivo)_tipoArquivoRetorno, _variasCarteiras);
            // Opened read-only. The using block keeps the stream open until every record is
            // converted and closes it afterwards, also when the mapping throws.
            using (var fs = new FileStream(_arquivoRetorno, FileMode.Open, FileAccess.Read))
            {
                var boletos = arquivoRetorno.LerArquivoRetorno(fs);
                // The clear runs only after parsing succeeds. A parser exception therefore leaves
                // OcorrenciasCobranca and the count from the previous call untouched, because they
                // are replaced only at the end.
                metodosBoletosRetorno.Clear();

                // boletos[0] is read only inside this check, so an empty result never indexes past
                // the end.
                if (boletos.Any())
                {
                    _numeroBanco = boletos[0].Banco.Codigo;
                    _digitoBanco = boletos[0].Banco.Digito;
                    _codigoAgencia = boletos[0].Banco.Beneficiario.ContaBancaria.Agencia;
                    _digitoAgencia = boletos[0].Banco.Beneficiario.ContaBancaria.DigitoAgencia;
                }
                foreach (var boleto in boletos)
                {
                    // Each parsed record becomes one MetodosBoletoRetorno built from new wrapper
                    // objects, with library enums cast to int. DataCredito falls back to
                    // DataProcessamento when the parser left it at DateTime.MinValue, so a record
                    // with no credit date reports its processing date. CodigoOcorrencia and
                    // DescricaoOcorrencia take the motivo fields, while CodigoOcorrenciaAuxiliar
                    // takes CodigoMovimentoRetorno.
                    metodosBoletosRetorno.Add(new MetodosBoletoRetorno
                    {
                        Banco = new MetodosBoletoBanco()
                        {
                            Codigo = boleto.Banco.Codigo,
                            Nome = boleto.Banco.Nome,
                            Digito = boleto.Banco.Digito,
                            Beneficiario = new MetodosBoletoBeneficiario()
                            {
                                Codigo = boleto.Banco.Beneficiario.Codigo,
                                CodigoDV = boleto.Banco.Beneficiario.CodigoDV,
                                Nome = boleto.Banco.Beneficiario.Nome,
                                CPFCNPJ = boleto.Banco.Beneficiario.CPFCNPJ,
                                Endereco = new MetodosBoletoEndereco()
                                {
                                    LogradouroEndereco = boleto.Banco.Beneficiario.Endereco.LogradouroEndereco,
                                    LogradouroNumero = boleto.Banco.Beneficiario.Endereco.LogradouroNumero,
                                    LogradouroComplemento = boleto.Banco.Beneficiario.Endereco.LogradouroComplemento,
                                    Bairro = boleto.Banco.Beneficiario.Endereco.Bairro,
                                    Cidade = boleto.Banco.Beneficiario.Endereco.Cidade,
                                    UF = boleto.Banco.Beneficiario.Endereco.UF,
                                    CEP = boleto.Banco.Beneficiario.Endereco.CEP
                                }
                            }
                        },
                        ContaBancaria = new MetodosBoletoContaBancaria()
                        {
                            Agencia = boleto.Banco.Beneficiario.ContaBancaria.Agencia,
                            CarteiraPadrao = boleto.Banco.Beneficiario.ContaBancaria.CarteiraPadrao,
                            Conta = boleto.Banco.Beneficiario.ContaBancaria.Conta,
                            DigitoConta = boleto.Banco.Beneficiario.ContaBancaria.DigitoConta,
                            DigitoAgencia = boleto.Banco.Beneficiario.ContaBancaria.DigitoAgencia,
                            TipoCarteiraPadrao = (int)boleto.Banco.Beneficiario.ContaBancaria.TipoCarteiraPadrao,
                            TipoFormaCadastramento = (int)boleto.Banco.Beneficiario.ContaBancaria.TipoFormaCadastramento,
                            TipoImpressaoBoleto = (int)boleto.Banco.Beneficiario.ContaBancaria.TipoImpressaoBoleto
                        },
                        Boleto = new MetodosBoleto()
                        {
                            CodigoMoeda = boleto.CodigoMoeda,
                            EspecieMoeda = boleto.EspecieMoeda,
                            QuantidadeMoeda = boleto.QuantidadeMoeda,
                            ValorMoeda = boleto.ValorMoeda,
                            EspecieDocumento = (int)boleto.EspecieDocumento,
                            NossoNumero = boleto.NossoNumero,
                            NossoNumeroDV = boleto.NossoNumeroDV,
                            NossoNumeroFormatado = boleto.NossoNumeroFormatado,
                            TipoCarteira = (int)boleto.TipoCarteira,
                            Carteira = boleto.Carteira,
                            VariacaoCarteira = boleto.VariacaoCarteira,
                            CarteiraImpressaoBoleto = boleto.CarteiraImpressaoBoleto,
                            DataProcessamento = boleto.DataProcessamento,
                            DataEmissao = boleto.DataEmissao,
                            DataVencimento = boleto.DataVencimento,
                            DataCredito = boleto.DataCredito == DateTime.MinValue ? boleto.DataProcessamento : boleto.DataCredito,
                            NumeroDocumento = boleto.NumeroDocumento,
                            NumeroControleParticipante = boleto.NumeroControleParticipante,
                            Aceite = boleto.Aceite,
                            UsoBanco = boleto.UsoBanco,
                            ValorTitulo = boleto.ValorTitulo,
                            ImprimirValoresAuxiliares = boleto.ImprimirValoresAuxiliares,
                            ValorPago = boleto.ValorPago,
                            ValorPagoCredito = boleto.ValorPagoCredito,
                            ValorJurosDia = boleto.ValorJurosDia,
                            ValorMulta = boleto.ValorMulta,
                            ValorDesconto = boleto.ValorDesconto,
                            ValorTarifas = boleto.ValorTarifas,
                            ValorOutrasDespesas = boleto.ValorOutrasDespesas,
                            ValorOutrosCreditos = boleto.ValorOutrosCreditos,
                            ValorIOF = boleto.ValorIOF,
                            ValorAbatimento = boleto.ValorAbatimento,
                            PercentualJurosDia = boleto.PercentualJurosDia,
                            DataJuros = boleto.DataJuros,
                            PercentualMulta = boleto.PercentualMulta,
                            DataMulta = boleto.DataMulta,
                            DataDesconto = boleto.DataDesconto,
                            BancoCobradorRecebedor = boleto.BancoCobradorRecebedor,
                            AgenciaCobradoraRecebedora = boleto.AgenciaCobradoraRecebedora,
                            CodigoOcorrencia = boleto.CodigoMotivoOcorrencia,
                            DescricaoOcorrencia = boleto.DescricaoMotivoOcorrencia,
                            CodigoOcorrenciaAuxiliar = boleto.CodigoMovimentoRetorno,
                            CodigoProtesto = (int)boleto.CodigoProtesto,
                            DiasProtesto = boleto.DiasProtesto,
                            CodigoBaixaDevolucao = (int)boleto.CodigoBaixaDevolucao,
                            DiasBaixaDevolucao = boleto.DiasBaixaDevolucao,
                            CodigoInstrucao1 = boleto.CodigoInstrucao1,
                            ComplementoInstrucao1 = boleto.ComplementoInstrucao1,
                            CodigoInstrucao2 = boleto.CodigoInstrucao2,
                            ComplementoInstrucao2 = boleto.ComplementoInstrucao2,
                            CodigoInstrucao3 = boleto.CodigoInstrucao3,
                            ComplementoInstrucao3 = boleto.ComplementoInstrucao3,
                            MensagemInstrucoesCaixa = boleto.MensagemInstrucoesCaixa,
                            MensagemArquivoRemessa = boleto.MensagemArquivoRemessa,
                            RegistroArquivoRetorno = boleto.RegistroArquivoRetorno,


                            Pagador = new MetodosBoletoPagador()
                            {
                                Nome = boleto.Pagador.Nome,
                                Observacoes = boleto.Pagador.Observacoes,
                                CPFCNPJ = boleto.Pagador.CPFCNPJ,
                                Endereco = new MetodosBoletoEndereco()
                                {
                                    LogradouroEndereco = boleto.Pagador.Endereco.LogradouroEndereco,
                                    LogradouroNumero = boleto.Pagador.Endereco.LogradouroNumero,
                                    LogradouroComplemento = boleto.Pagador.Endereco.LogradouroComplemento,
                                    Bairro = boleto.Pagador.Endereco.Bairro,
                                    Cidade = boleto.Pagador.Endereco.Cidade,
                                    UF = boleto.Pagador.Endereco.UF,
                                    CEP = boleto.Pagador.Endereco.CEP
                                }
                            },
                            Avalista = new MetodosBoletoPagador()
                            {
                                Nome = boleto.Avalista.Nome,
                                Observacoes = boleto.Avalista.Observacoes,
                                CPFCNPJ = boleto.Avalista.CPFCNPJ,
                                Endereco = new MetodosBoletoEndereco()
                                {
                                    LogradouroEndereco = boleto.Avalista.Endereco.LogradouroEndereco,
                                    LogradouroNumero = boleto.Avalista.Endereco.LogradouroNumero,
                                    LogradouroComplemento = boleto.Avalista.Endereco.LogradouroComplemento,
                                    Bairro = boleto.Avalista.Endereco.Bairro,
                                    Cidade = boleto.Avalista.Endereco.Cidade,
                                    UF = boleto.Avalista.Endereco.UF,
                                    CEP = boleto.Avalista.Endereco.CEP
                                }
                            },
                            CodigoBarra = new MetodosBoletoCodigoBarras()
                            {
                                CodigoDeBarras = boleto.CodigoBarra.CodigoDeBarras,
                                LinhaDigitavel = boleto.CodigoBarra.LinhaDigitavel,
                                CodigoBanco = boleto.CodigoBarra.CodigoBanco,
                                Moeda = boleto.CodigoBarra.Moeda,
                                CampoLivre = boleto.CodigoBarra.CampoLivre,
                                FatorVencimento = boleto.CodigoBarra.FatorVencimento,
                                ValorDocumento = boleto.CodigoBarra.ValorDocumento,
                                DigitoVerificador = boleto.CodigoBarra.DigitoVerificador
                            }
                        }
                    });
                }
                // The count and the array hold this file's records only.
                if (metodosBoletosRetorno.Any())
                {
                    // Count() here is the LINQ extension over a List and returns the same number
                    // as the Count property.
                    _numeroOcorrenciasCobranca = metodosBoletosRetorno.Count();
                    // ToArray copies the list, so clearing the list on the next call does not
                    // alter an array a client already holds.
                    _ocorrenciasCobranca = metodosBoletosRetorno.ToArray();
                }
                else
                {
                    // Clients should test the count before indexing, since no empty array is
                    // handed out.
                    _numeroOcorrenciasCobranca = 0;
                    _ocorrenciasCobranca = null;
                }


            }

        }

        #endregion
    }
}
