/*
 * Holds a boleto's payer data in a COM-visible class; every string starts empty, not null.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MetodosBoletosNetCoreVFP
{
    [Description("Dados do Pagador para emissão de Boletos")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("MetodosBoletosNetCoreVFP.MetodosBoletoPagador")]
    [ComVisible(true)]
    public class MetodosBoletoPagador
    {
        public string Nome { get; set; } = string.Empty;
        public string Telefone { get; set; } = string.Empty;
        public string Observacoes { get; set; } = string.Empty;

        /// <summary>
        /// Each instance gets its own Endereco, so clients can set address members without
        /// assigning one first.
        /// </summary>
        public MetodosBoletoEndereco Endereco { get; set; } = new MetodosBoletoEndereco();

        public string CPFCNPJ { get; set; } = string.Empty;
    }
}
