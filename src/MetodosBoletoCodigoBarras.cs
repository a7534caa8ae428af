/*
 * Carries the bar code and typeable line of one slip together with their parts: bank code,
 * currency, free field, due-date factor, value and check digit. Strings start empty, the currency
 * starts at zero and the factor is held as a long.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MetodosBoletosNetCoreVFP
{
    [Description("Código de Barras e Linha Digitável do Boleto")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("MetodosBoletosNetCoreVFP.MetodosBoletoCodigoBarras")]
    [ComVisible(true)]
    public class MetodosBoletoCodigoBarras
    {
        public string CodigoDeBarras { get; set; } = string.Empty;
        public string LinhaDigitavel { get; set; } = string.Empty;
        public string CodigoBanco { get; set; } = string.Empty;
        public int Moeda { get; set; }
        public string CampoLivre { get; set; } = string.Empty;
        public long FatorVencimento { get; set; }
        public string ValorDocumento { get; set; } = string.Empty;
        public string DigitoVerificador { get; set; } = string.Empty;
    }
}
