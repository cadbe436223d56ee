namespace TalsaTix.Communications
{
    /// <summary>
    /// Dekódolás utáni "feltöltő" esemény, itt szabadulnak fel a memóriafoglalások.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="packet"></param>
    /// <param name="packetWithFrame"></param>
    public delegate void DataInterpretedEventHandler(object sender, byte[] packet, byte[] packetWithFrame);
}
