/*
 * Holds a boleto's bank data in a COM-visible class; the auto-dual interface exposes its
 * properties to early- and late-bound COM clients under the ProgId.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace MetodosBoletosNetCoreVFP
{
    [Description("Dados do Banco para emissão de Boletos")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("MetodosBoletosNetCoreVFP.MetodosBoletoBanco")]
    [ComVisible(true)]
    public class MetodosBoletoBanco
    {
        /// <summary>
        /// Beneficiario starts null, so a client must assign it before using its members.
        /// </summary>
        public MetodosBoletoBeneficiario Beneficiario
        {
            get;
            set;
        }
        public int Codigo
        {
            get;
            set;
        }

        public string Nome
        {
            get;
            set;
        }

        public string Digito
        {
            get;
            set;
        }
    }
}
