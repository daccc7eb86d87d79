/*
 * Holds a width and height pair that the constructor sets and public setters can change
 * afterwards.
 */
namespace Ixtelin.GameCaster.Common.Device
{
    public class DeviceSizeData
    {
        public DeviceSizeData(int width, int height)
        {
            this.Width = width;
            this.Height = height;
        }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
