/*
 * Holds print options for a boleto as a COM-visible class of independent on/off flags, each a
 * property over its own private bool field. Nothing here reads the flags or ties them together, so
 * setting one never changes another.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MetodosBoletosNetCoreVFP
{
    /// <summary>
    /// ClassInterfaceType.AutoDual generates a dual interface from the public members, so COM
    /// clients reach these properties both by name and by dispatch ID.
    /// </summary>
    [Description("Propriedades para impressão de Boletos")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("MetodosBoletosNetCoreVFP.MetodosBoletoImpressao")]
    [ComVisible(true)]
    public class MetodosBoletoImpressao
    {
        /// <summary>
        /// Each field starts false, so every option is off until a client sets it; the setters
        /// store the value with no checks.
        /// </summary>
        private bool _mostrarCodigoCarteira;
        private bool _formatoCarne;
        private bool _ocultarInstrucoes;
        private bool _exibirDemonstrativo;
        private bool _mostrarComprovanteEntregaLivre;
        private bool _mostrarComprovanteEntrega;
        private bool _ocultarEnderecoPagador;
        private bool _ocultarReciboPagador;
        private bool _mostrarContraApresentacaoNaDataVencimento;
        private bool _mostrarEnderecoBeneficiario;

        /// <summary>
        /// Browsable(true) and Description only affect how designers and property grids list the
        /// property, with this text shown as its help.
        /// </summary>
        [Browsable(true)]
        [Description("Mostra a descrição da carteira")]
        public bool MostrarCodigoCarteira
        {
            get { return _mostrarCodigoCarteira; }
            set { _mostrarCodigoCarteira = value; }
        }

        [Browsable(true)]
        [Description("Gera um relatório com os valores que deram origem ao boleto")]
        public bool ExibirDemonstrativo
        {
            get { return _exibirDemonstrativo; }
            set { _exibirDemonstrativo = value; }
        }

        [Browsable(true)]
        [Description("Formata o boleto no layout de carnê")]
        public bool FormatoCarne
        {
            get { return _formatoCarne; }
            set { _formatoCarne = value; }
        }

        /// <summary>
        /// This and MostrarComprovanteEntrega are separate flags; nothing here stops both from
        /// being true at once.
        /// </summary>
        [Browsable(true)]
        [Description("Mostra o comprovante de entrega sem dados para marcar")]
        public bool MostrarComprovanteEntregaLivre
        {
            get { return _mostrarComprovanteEntregaLivre; }
            set { _mostrarComprovanteEntregaLivre = value; }
        }

        [Browsable(true)]
        [Description("Mostra o comprovante de entrega")]
        public bool MostrarComprovanteEntrega
        {
            get { return _mostrarComprovanteEntrega; }
            set { _mostrarComprovanteEntrega = value; }
        }

        [Browsable(true)]
        [Description("Oculta as intruções do boleto")]
        public bool OcultarEnderecoPagador
        {
            get { return _ocultarEnderecoPagador; }
            set { _ocultarEnderecoPagador = value; }
        }

        [Browsable(true)]
        [Description("Oculta as intruções do boleto")]
        public bool OcultarInstrucoes
        {
            get { return _ocultarInstrucoes; }
            set { _ocultarInstrucoes = value; }
        }

        [Browsable(true)]
        [Description("Oculta o recibo do Pagador do boleto")]
        public bool OcultarReciboPagador
        {
            get { return _ocultarReciboPagador; }
            set { _ocultarReciboPagador = value; }
        }

        /// <summary>
        /// Without Browsable or Description, this property still shows in property grids, since
        /// browsable is the default, but it has no description text.
        /// </summary>
        public bool MostrarContraApresentacaoNaDataVencimento
        {
            get { return _mostrarContraApresentacaoNaDataVencimento; }
            set { _mostrarContraApresentacaoNaDataVencimento = value; }
        }

        [Browsable(true)]
        [Description("Mostra o endereço do Beneficiario")]
        public bool MostrarEnderecoBeneficiario
        {
            get { return _mostrarEnderecoBeneficiario; }
            set { _mostrarEnderecoBeneficiario = value; }
        }
    }
}
