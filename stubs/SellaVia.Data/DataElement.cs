// Stand-in for the SellaVia.Data library of the host program, written from what
// SellaVia.Data.WPF calls: only those members, each doing its real work.
namespace SellaVia.Data
{
    /// <summary>
    /// An element of the structure data with a text.
    /// </summary>
    public class DataElement
    {
        public virtual string Text { get; set; }
    }
}
