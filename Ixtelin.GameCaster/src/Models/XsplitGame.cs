namespace Ixtelin.GameCaster.Models
{
    /// <summary>
    /// One game window from the engine's game list (the attributes of its list entry).
    /// </summary>
    public class XsplitGame
    {
        public string flags { get; set; }
        public double fpsCapture { get; set; }
        public double fpsRender { get; set; }
        public string GapiType { get; set; }
        public string handle { get; set; }
        public string height { get; set; }
        public string hwnd { get; set; }
        public double lastframets { get; set; }
        public string pid { get; set; }
        public string width { get; set; }
        public string wndname { get; set; }
    }
}
