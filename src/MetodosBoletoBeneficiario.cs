/*
 * Holds the beneficiary of the slips as a COM object: tax number, codes with a check digit, name,
 * a flag for showing the CNPJ, and an address created with the instance. Strings start empty, so
 * CPFCNPJ keeps leading zeros as text.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MetodosBoletosNetCoreVFP
{
    [Description("Dados do Beneficiário para emissão de Boletos")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("MetodosBoletosNetCoreVFP.MetodosBoletoBeneficiario")]
    [ComVisible(true)]
    public class MetodosBoletoBeneficiario
    {
        public string CPFCNPJ { get; set; } = string.Empty;
        public string Codigo { get; set; } = string.Empty;
        public string CodigoDV { get; set; } = string.Empty;
        public string CodigoTransmissao { get; set; } = string.Empty;
        public string Nome { get; set; } = string.Empty;
        public bool MostrarCNPJnoBoleto { get; set; }
        public MetodosBoletoEndereco Endereco { get; set; } = new MetodosBoletoEndereco();
    }
}
