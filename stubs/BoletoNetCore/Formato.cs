// Stand-in for the BoletoNetCore package: field formatting shared by the slip and the CNAB files.
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BoletoNetCore
{
    internal static class Formato
    {
        // Até 'tamanho' dígitos, completados com zeros à esquerda; senão a exceção nomeia o campo.
        internal static string Digitos(string valor, int tamanho, string campo)
        {
            valor = valor ?? "";
            if (valor.Length == 0 || valor.Length > tamanho || valor.Any(c => c < '0' || c > '9'))
                throw new Exception($"{campo} inválido ('{valor}'): informe até {tamanho} dígitos numéricos.");
            return valor.PadLeft(tamanho, '0');
        }

        // Campo numérico: só os dígitos, zeros à esquerda, os 'tamanho' da direita.
        internal static string Num(string valor, int tamanho)
        {
            var digitos = new string((valor ?? "").Where(char.IsDigit).ToArray()).PadLeft(tamanho, '0');
            return digitos.Substring(digitos.Length - tamanho);
        }

        internal static string Num(long valor, int tamanho) => Num(valor.ToString(CultureInfo.InvariantCulture), tamanho);

        // Valor em centavos.
        internal static string Valor(decimal valor, int tamanho) => Num((long)Math.Round(valor * 100), tamanho);

        // Campo alfanumérico: maiúsculas sem acentos, completado com brancos.
        internal static string Alfa(string valor, int tamanho)
        {
            var texto = new string((valor ?? "").Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());
            return texto.ToUpperInvariant().PadRight(tamanho).Substring(0, tamanho);
        }

        internal static string Data(DateTime data, string formato) =>
            data == DateTime.MinValue ? new string('0', formato.Length) : data.ToString(formato, CultureInfo.InvariantCulture);

        // 1 para CPF, 2 para CNPJ.
        internal static int TipoInscricao(string cpfcnpj) => (cpfcnpj ?? "").Count(char.IsDigit) <= 11 ? 1 : 2;

        // Leitura do retorno, com as posições do leiaute (a primeira é 1).
        internal static string Ler(string linha, int inicio, int tamanho) => linha.Substring(inicio - 1, tamanho).Trim();

        internal static decimal LerValor(string linha, int inicio, int tamanho) =>
            decimal.Parse(Num(Ler(linha, inicio, tamanho), tamanho), CultureInfo.InvariantCulture) / 100;

        internal static DateTime LerData(string linha, int inicio, string formato) =>
            DateTime.TryParseExact(linha.Substring(inicio - 1, formato.Length), formato, CultureInfo.InvariantCulture, DateTimeStyles.None, out var data)
                ? data : DateTime.MinValue;
    }
}
