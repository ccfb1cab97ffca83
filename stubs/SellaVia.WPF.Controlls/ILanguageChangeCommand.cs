// Stand-in for the SellaVia.WPF.Controlls library of the host program, written from what
// SellaVia.Data.WPF calls: only those members. The host hands in its own implementation.
using System.Globalization;

namespace SellaVia.WPF.Controlls
{
    public delegate void LanguageChangeEventHandler(object sender, CultureInfo newCulture, CultureInfo oldCulture);

    /// <summary>
    /// Tells when the host changes the language of its user interface.
    /// </summary>
    public interface ILanguageChangeCommand
    {
        event LanguageChangeEventHandler Executed;
    }
}
