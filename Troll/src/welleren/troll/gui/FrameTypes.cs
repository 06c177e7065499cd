// FrameTypes: Control.FrameType values (below 10 nine-slice frame, 10 flat, above 10 no frame).
namespace welleren.troll.gui
{
    public static class FrameTypes
    {
        public const int Label = 20; //no frame drawn
    }
}
