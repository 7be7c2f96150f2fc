// The tool window of the automatic round-beam command (LogicAutoRoundBeam); the first commit calls it
// but ships no file. Its caller reads the same settings and status codes as the hand-placed
// variant's window (status, SJORPY, GetData, distance, angle, width), so it is that window, with
// SetInfo showing the current prompt in its header.
namespace WELROREN.Command.FormCmd
{
    public class FormAutoRoungBeam : FormRoundBeamUseHand
    {
        public void SetInfo(string info)
        {
            SetInformation(info);
        }
    }
}
