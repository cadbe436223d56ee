namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// MyCheckBox with a second tag: the BSSD settings window keeps the bit number of a user/output
    /// box in Tag2 (1..8 user bits, 9..16 output bits).
    /// </summary>
    public class MyCheckBox2 : MyCheckBox
    {
        public object Tag2 { get; set; }
    }
}
