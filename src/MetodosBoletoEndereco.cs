/*
 * Holds a postal address as a COM object, and every part is a string that starts empty. Keeping
 * CEP as text preserves a leading zero, as in the example's 01310100.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MetodosBoletosNetCoreVFP
{
    [Description("Dados de Endereço para emissão de Boletos")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("MetodosBoletosNetCoreVFP.MetodosBoletoEndereco")]
    [ComVisible(true)]
    public class MetodosBoletoEndereco
    {
        public string LogradouroEndereco { get; set; } = string.Empty;
        public string LogradouroNumero { get; set; } = string.Empty;
        public string LogradouroComplemento { get; set; } = string.Empty;
        public string Bairro { get; set; } = string.Empty;
        public string Cidade { get; set; } = string.Empty;
        public string UF { get; set; } = string.Empty;
        public string CEP { get; set; } = string.Empty;
    }
}
