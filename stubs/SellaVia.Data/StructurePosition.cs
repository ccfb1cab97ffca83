// Stand-in for the SellaVia.Data library of the host program, written from what
// SellaVia.Data.WPF calls: only those members, each doing its real work.
namespace SellaVia.Data
{
    public enum PositionStatus
    {
        Ok,
        NotCalculated,
        Error
    }

    /// <summary>
    /// A position of the structure.
    /// </summary>
    public class StructurePosition : StructureElement
    {
        public PositionStatus Status { get; set; }

        public override StructureElement Clone()
        {
            return new StructurePosition { Text = Text, Status = Status };
        }
    }
}
