/*
 * Carries image settings from the caller as settable properties: signedness, the isMono1 flag,
 * pixel size, adVxVy, top-left position and two UID strings. The class does no checking of its
 * own.
 */
namespace dcm_lib
{
    /// <summary>ImgFileの呼び出し側が渡す画像のパラメータ</summary>
    public class ImgParam
    {
        public bool isSigned { get; set; }
        public bool isMono1 { get; set; }
        /// <summary>画素の大きさ(横,縦)</summary>
        public double[] adSzPix { get; set; }
        public double[] adVxVy { get; set; }
        /// <summary>左上の位置</summary>
        public double[] adTopLeft { get; set; }
        public string strStUid { get; set; }
        public string strSeUid { get; set; }
    }
}
