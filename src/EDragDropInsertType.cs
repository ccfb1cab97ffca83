/*
 * Names four drag-and-drop insert kinds: none, before, insert, after.
 */
namespace SellaVia.Data.WPF
{
    internal enum EDragDropInsertType
    {
        None,
        Before,
        Insert,
        After
    }
}
