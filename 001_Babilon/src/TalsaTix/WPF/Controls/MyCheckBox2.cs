namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// MyCheckBox with a second tag (the dynamic settings window keeps the bit number in Tag2).
    /// </summary>
    public class MyCheckBox2 : MyCheckBox
    {
        public object Tag2 { get; set; }
    }
}
