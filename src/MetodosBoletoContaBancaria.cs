/*
 * Holds the account used both for issuing slips and for reading a return file. Agency, account,
 * their check digits and the default carteira are strings, so a value such as "09" keeps its
 * leading zero. The four type and bank codes are ints, and the example sets
 * CodigoBancoCorrespondente to 237.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MetodosBoletosNetCoreVFP
{
    /// <summary>
    /// The int members are cast straight into the library's enums.
    /// </summary>
    [Description("Dados da Conta Bancária para emissão de Boletos")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("MetodosBoletosNetCoreVFP.MetodosBoletoContaBancaria")]
    [ComVisible(true)]
    public class MetodosBoletoContaBancaria
    {
        public string Agencia { get; set; } = string.Empty;
        public string DigitoAgencia { get; set; } = string.Empty;
        public string Conta { get; set; } = string.Empty;
        public string DigitoConta { get; set; } = string.Empty;
        public string CarteiraPadrao { get; set; } = string.Empty;
        public string VariacaoCarteiraPadrao { get; set; } = string.Empty;
        public int TipoCarteiraPadrao { get; set; }
        public int TipoFormaCadastramento { get; set; }
        public int TipoImpressaoBoleto { get; set; }
        public int CodigoBancoCorrespondente { get; set; }
    }
}
