/*
 * Carries the data of one slip as a COM object that a late-bound client fills and reads member by
 * member. AutoDual exposes every public member through a dual interface so the client can reach
 * them by name, and the ProgId is the name the client creates the object with. No member starts
 * out null: strings start empty, numbers start at zero and dates start at DateTime.MinValue.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MetodosBoletosNetCoreVFP
{
    /// <summary>
    /// One slip. The int members are cast straight into the library's enums; the nested objects are
    /// created up front, so the caller fills their members without constructing them.
    /// </summary>
    [Description("Dados do Boleto")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("MetodosBoletosNetCoreVFP.MetodosBoleto")]
    [ComVisible(true)]
    public class MetodosBoleto
    {
        public MetodosBoletoPagador Pagador { get; set; } = new MetodosBoletoPagador();
        /// <summary>
        /// TemAvalista is a separate flag. Avalista exists whether or not the flag is set, so a
        /// slip without a guarantor still carries an Avalista whose members are empty strings.
        /// </summary>
        public bool TemAvalista { get; set; }
        public MetodosBoletoPagador Avalista { get; set; } = new MetodosBoletoPagador();
        public MetodosBoletoCodigoBarras CodigoBarra { get; set; } = new MetodosBoletoCodigoBarras();

        /// <summary>
        /// Dates have no null state, so a date left unset is DateTime.MinValue, which is
        /// 01/01/0001.
        /// </summary>
        public DateTime DataEmissao { get; set; }
        public DateTime DataVencimento { get; set; }
        public DateTime DataProcessamento { get; set; }
        public DateTime DataCredito { get; set; }
        public decimal ValorTitulo { get; set; }
        /// <summary>
        /// Kept as a string, so any leading zeros the caller includes are not lost. The example
        /// passes "1" and "2". NossoNumeroDV and NossoNumeroFormatado are separate strings beside
        /// it.
        /// </summary>
        public string NossoNumero { get; set; } = string.Empty;
        public string NossoNumeroDV { get; set; } = string.Empty;
        public string NossoNumeroFormatado { get; set; } = string.Empty;
        public string NumeroDocumento { get; set; } = string.Empty;
        public string NumeroControleParticipante { get; set; } = string.Empty;
        public int EspecieDocumento { get; set; }
        public int TipoCarteira { get; set; }
        public string Carteira { get; set; } = string.Empty;
        public string VariacaoCarteira { get; set; } = string.Empty;
        public string CarteiraImpressaoBoleto { get; set; } = string.Empty;
        public string Aceite { get; set; } = string.Empty;
        public string UsoBanco { get; set; } = string.Empty;
        /// <summary>
        /// CodigoMoeda and TipoMoeda are two independent ints. The example sets only TipoMoeda, to
        /// 9, and leaves CodigoMoeda at 0.
        /// </summary>
        public int CodigoMoeda { get; set; }
        public string EspecieMoeda { get; set; } = string.Empty;
        public int QuantidadeMoeda { get; set; }
        public string ValorMoeda { get; set; } = string.Empty;
        public int TipoMoeda { get; set; }

        /// <summary>
        /// The fine and the daily interest each have both a percentage and a fixed amount, with an
        /// int code (TipoCodigoMulta, TipoJuros) beside them. The example sets TipoJuros 1 and
        /// ValorJurosDia 0.10 and leaves both percentages at zero.
        /// </summary>
        public decimal PercentualMulta { get; set; }
        public decimal ValorMulta { get; set; }
        public DateTime DataMulta { get; set; }
        public int TipoCodigoMulta { get; set; }
        public decimal PercentualJurosDia { get; set; }
        public decimal ValorJurosDia { get; set; }
        public DateTime DataJuros { get; set; }
        public int TipoJuros { get; set; }
        /// <summary>
        /// Up to three discounts, each paired with its own date. A discount that is not used stays
        /// 0, with its date at DateTime.MinValue.
        /// </summary>
        public decimal ValorAbatimento { get; set; }
        public decimal ValorDesconto { get; set; }
        public decimal ValorDesconto2 { get; set; }
        public decimal ValorDesconto3 { get; set; }
        public DateTime DataDesconto { get; set; }
        public DateTime DataDesconto2 { get; set; }
        public DateTime DataDesconto3 { get; set; }

        public int CodigoProtesto { get; set; }
        public int DiasProtesto { get; set; }
        public int CodigoBaixaDevolucao { get; set; }
        public int DiasBaixaDevolucao { get; set; }
        /// <summary>
        /// Each of the three instruction codes has a matching complement string. The cashier,
        /// remittance, free and protest messages are separate texts.
        /// </summary>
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

        /// <summary>
        /// Filled from the bank's return file.
        /// </summary>
        public decimal ValorPago { get; set; }
        /// <summary>
        /// None of these amounts is computed here. Each is a plain decimal that starts at 0 until
        /// something assigns it.
        /// </summary>
        public decimal ValorPagoCredito { get; set; }
        public decimal ValorTarifas { get; set; }
        public decimal ValorOutrasDespesas { get; set; }
        public decimal ValorOutrosCreditos { get; set; }
        public decimal ValorIOF { get; set; }
        public string BancoCobradorRecebedor { get; set; } = string.Empty;
        public string AgenciaCobradoraRecebedora { get; set; } = string.Empty;
        /// <summary>
        /// The example prints CodigoOcorrenciaAuxiliar and DescricaoOcorrencia for each occurrence,
        /// but not CodigoOcorrencia.
        /// </summary>
        public string CodigoOcorrencia { get; set; } = string.Empty;
        public string DescricaoOcorrencia { get; set; } = string.Empty;
        public string CodigoOcorrenciaAuxiliar { get; set; } = string.Empty;
        public string RegistroArquivoRetorno { get; set; } = string.Empty;
    }
}
