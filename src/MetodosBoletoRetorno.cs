/*
 * Holds one parsed return record for COM clients: the bank with its beneficiary, the account and
 * the boleto data, all filled by ProcessarArquivoRetorno.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MetodosBoletosNetCoreVFP
{
    [Description("Dados de Retorno de Boletos")]
    [ProgId("MetodosBoletosNetCoreVFP.MetodosBoletoRetorno")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class MetodosBoletoRetorno
    {
        public MetodosBoletoBanco Banco { get; set; }
        public MetodosBoletoContaBancaria ContaBancaria { get; set; }
        public MetodosBoleto Boleto { get; set; }
    }
}
