// Stand-in for the Wkhtmltopdf.NetCore package: hands the HTML to the wkhtmltopdf program (Debian's
// package wkhtmltopdf) and returns the PDF it writes.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Wkhtmltopdf.NetCore
{
    public static class RotativaConfiguration
    {
        internal static string Pasta { get; private set; } = AppDomain.CurrentDomain.BaseDirectory;

        // A pasta do wkhtmltopdf, dentro da pasta base da aplicação.
        public static void Setup(string pasta)
        {
            Pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pasta);
        }
    }

    public class HtmlAsPdf
    {
        // Usa o wkhtmltopdf da pasta configurada, senão o do PATH; o HTML entra pela entrada padrão e o PDF sai pela saída padrão.
        public byte[] GetPDF(string html)
        {
            var programa = new[] { "wkhtmltopdf", "wkhtmltopdf.exe" }.Select(n => Path.Combine(RotativaConfiguration.Pasta, n))
                .FirstOrDefault(File.Exists) ?? "wkhtmltopdf";
            var inicio = new ProcessStartInfo(programa, "--quiet - -")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var processo = Process.Start(inicio))
            {
                var pdf = new MemoryStream();
                var saida = processo.StandardOutput.BaseStream.CopyToAsync(pdf);
                var erro = processo.StandardError.ReadToEndAsync();
                using (var entrada = new StreamWriter(processo.StandardInput.BaseStream, new UTF8Encoding(false)))
                    entrada.Write(html);
                saida.Wait();
                processo.WaitForExit();
                if (pdf.Length == 0)
                    throw new Exception("wkhtmltopdf não gerou o PDF: " + erro.Result);
                return pdf.ToArray();
            }
        }
    }
}
