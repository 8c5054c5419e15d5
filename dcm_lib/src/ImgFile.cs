/*
 * Reads an image file from disk into a Plane. It picks the order in which decoders are tried from
 * the file's first bytes or, failing that, from its extension. The constructor stores an ImgParam,
 * and most properties read or write its fields. loadFile reads the whole file into memory, wraps
 * it in bBuf and bString, and tries each decoder until one returns a plane. Failures are added to
 * an error text, read through strError and reset by clearErrMsg, instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using buf_prinerix;
using img_prinerix;
using FileSysPrinerix;

namespace dcm_lib
{
    /// <summary>
    /// Holds one loaded image plane with its parameters, file path and timestamps; width, height
    /// and plImg all come from the last plane a decoder returned.
    /// </summary>
    public class ImgFile
    {
        /// <summary>
        /// Collected error text: null means nothing was added since construction or the last
        /// clearErrMsg.
        /// </summary>
        private string m_strError;

        /// <summary>
        /// Parameter object passed to the constructor; the isMono1, adSzPix, strStUid and strSeUid
        /// setters and getters write into it directly.
        /// </summary>
        private ImgParam m_param;

        private string m_strPath;
        /// <summary>
        /// Last write time of the file at m_strPath, read before the file is opened.
        /// </summary>
        private DateTime m_dtFile;
        /// <summary>
        /// Time the file bytes were read into memory, or DateTime.MinValue until a read succeeds.
        /// </summary>
        private DateTime m_dtLoaded;
        private DateTime m_dtRef;

        private Plane m_plImg;

        /// <summary>
        /// Becomes true once the file bytes are read, even if no decoder then produces a plane.
        /// </summary>
        private bool m_isOnceRead;

        public ImgFile(ImgParam imgParamArg)
        {
            ini(imgParamArg);
        }
        private void ini(ImgParam imgParamArg)
        {
            m_param = imgParamArg;

            m_dtLoaded = DateTime.MinValue;
            m_dtRef = DateTime.MinValue;

            m_isOnceRead = false;
        }


        public string strError
        {
            get { return m_strError; }
        }
        public void clearErrMsg()
        {
            m_strError = null;
        }
        /// <summary>
        /// Appends a message, putting a blank line before every message after the first: adding "A"
        /// then "B" gives "A\n\nB".
        /// </summary>
        private void addError(string strErrorArg)
        {
            if (strErrorArg == null)
            {
                throw new ArgumentNullException("strErrorArg");
            }
            if (m_strError == null)
            {
                m_strError = "";
            }
            else
            {
                m_strError += "\n\n";
            }
            m_strError += strErrorArg;
        }

        public bool isOnceRead { get { return m_isOnceRead; } }

        public bool isSigned { get { return m_param.isSigned; } }

        /// <summary>
        /// Returns 0 for both width and height while no plane is held.
        /// </summary>
        public int iImgWidth { get { if (m_plImg != null) { return m_plImg.iPxWid; } return 0; } }
        public int iImgHeight { get { if (m_plImg != null) { return m_plImg.iPxHei; } return 0; } }

        public bool isMono1 { get { return m_param.isMono1; } set { m_param.isMono1 = value; } }
        /// <summary>
        /// The setter ignores null and any array whose length is not two, so the earlier value
        /// stays.
        /// </summary>
        public double[] adSzPix
        {
            get { return m_param.adSzPix; } set
            {
                if (value != null && 2 == value.Length)
                {
                    m_param.adSzPix = value;
                }
            }
        }
        public double[] adVxVy { get { return m_param.adVxVy; } }
        public double[] adPtTopLeft { get { return m_param.adTopLeft; } }

        public string strPath { get { return m_strPath; } }
        public string strFile { get { return MyPath.strNameFileFromPath(m_strPath); } }

        /// <summary>
        /// When the parameters hold no value, the first read stores the current time as text into
        /// m_param, so later reads return that same string.
        /// </summary>
        public string strStUid
        {
            get
            {
                if (m_param.strStUid == null)
                {
                    m_param.strStUid = DateTime.Now.ToString();
                }
                return m_param.strStUid;
            }
        }

        /// <summary>
        /// Works like strStUid: a missing value is filled once with the current time text and then
        /// reused.
        /// </summary>
        public string strSeUid
        {
            get
            {
                if (m_param.strSeUid == null)
                {
                    m_param.strSeUid = DateTime.Now.ToString();
                }
                return m_param.strSeUid;
            }
        }

        public DateTime dtFile { get { return m_dtFile; } }
        public DateTime dtLoaded { get { return m_dtLoaded; } }
        public DateTime dtRef { get { return m_dtRef; } }

        /// <summary>
        /// Returns false only when a decoder produced a plane. It returns true for a missing file,
        /// an open or read failure, a decoder exception, or every decoder returning null, and
        /// strError then explains the failure. A null path throws.
        /// </summary>
        public bool loadFile(string strFileArg)
        {
            if (strFileArg == null) { throw new ArgumentNullException("strFileArg"); }

            if (!System.IO.File.Exists(strFileArg))
            {
                addError(dcmFile_str.loadFile_FileNotFound + "\n" + string.Format(dcmFile_str._FILE, strFileArg) + "\n");
                return true;
            }

            // Path and file time are set before opening, so an open or read failure leaves them
            // naming this file while m_plImg still holds any earlier plane.
            m_strPath = strFileArg;
            m_dtFile = File.GetLastWriteTime(m_strPath);

            byte[] adBuff = null;
            {
                int iLen;
                FileStream fs;
                try
                {
                    fs = new FileStream(strFileArg,
                        System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                }
                catch (Exception ex)
                {
                    addError(dcmFile_str.loadFile_FileOpenError + "\n" +
                        string.Format(dcmFile_str._FILE, strFileArg) + "\n" +
                        string.Format(dcmFile_str._EX_MSG, ex.Message) + "\n" +
                        ex.StackTrace + "\n");
                    return true;
                }
                try
                {
                    // The length is cast to int and the buffer is sized to hold the whole file in
                    // one array.
                    iLen = (int)fs.Length;
                    adBuff = new byte[iLen];
                    fs.Read(adBuff, 0, iLen);

                    // The stream is closed before decoding starts, so decoders work only on the
                    // in-memory bytes.
                    fs.Close(); fs.Dispose(); fs = null;
                }
                catch (Exception ex)
                {
                    fs.Dispose();
                    addError(dcmFile_str.loadFile_FileReadError + "\n" +
                        string.Format(dcmFile_str._FILE, strFileArg) + "\n" +
                        string.Format(dcmFile_str._EX_MSG, ex.Message) + "\n" +
                        ex.StackTrace + "\n");
                    return true;
                }
            }
            if (adBuff == null) { return true; }

            m_isOnceRead = true;
            m_dtLoaded = DateTime.Now;

            bBuf bb = new bBuf(adBuff);
            bString bs = new bString(bb, 0, bb.lLen);

            string strMsState = null;

            Plane.DecImg[] aDecImg = null;
            // Bytes up to index 9 are read, hence the minimum length of 10. The first three bytes
            // select this branch, and bytes 3 to 9 decide which decoder goes first.
            if (10 <= adBuff.Length && 0xff == adBuff[0] && 0xd8 == adBuff[1] && 0xff == adBuff[2])
            {
                if (0xe0 == adBuff[3] &&
                    0x4a == adBuff[6] && 0x46 == adBuff[7] && 0x49 == adBuff[8] && 0x46 == adBuff[9])
                {
                    aDecImg = new Plane.DecImg[] { Plane.DecImg.IMAGEIO, Plane.DecImg.FreeImage, };
                }
                else if (0xc3 == adBuff[3] && 0x00 == adBuff[4] && 0x0B == adBuff[5] && 0x10 == adBuff[6])
                {
                    aDecImg = new Plane.DecImg[] { Plane.DecImg.IJGless, Plane.DecImg.IMAGEIO, Plane.DecImg.FreeImage, Plane.DecImg.CharLs, };
                }
                else if (0xF7 == adBuff[3] && 0x00 == adBuff[4])
                {
                    aDecImg = new Plane.DecImg[] { Plane.DecImg.CharLs, Plane.DecImg.IMAGEIO, Plane.DecImg.FreeImage, Plane.DecImg.IJGless, };
                }
                else
                {
                    aDecImg = new Plane.DecImg[] { Plane.DecImg.IMAGEIO, Plane.DecImg.FreeImage, };
                }
            }
            else
            {
                // With no matching signature the extension decides, compared in lower case:
                // "scan.JLS" gives ".jls" and puts CharLs first.
                string strEx = MyPath.strExtFromFile(strFileArg).ToLower();
                if (strEx == ".ljpg" || strEx == ".ljpeg")
                {
                    aDecImg = new Plane.DecImg[] { Plane.DecImg.IJGless, Plane.DecImg.IMAGEIO, Plane.DecImg.FreeImage, Plane.DecImg.CharLs, };

                }
                else if (strEx == ".jpegls" || strEx == ".jpls" || strEx == ".jls")
                {
                    aDecImg = new Plane.DecImg[] { Plane.DecImg.CharLs, Plane.DecImg.IMAGEIO, Plane.DecImg.FreeImage, Plane.DecImg.IJGless, };
                }
                else if (strEx == ".jp2" || strEx == ".j2c" || strEx == ".j2k" || strEx == ".jpf" || strEx == ".jpm" || strEx == ".jpx" || strEx == ".mj2")
                {
                    aDecImg = new Plane.DecImg[] { Plane.DecImg.FreeImage, Plane.DecImg.IMAGEIO, Plane.DecImg.CharLs, };
                }
            }
            // Used when the signature branch was not taken and the extension is not one of those
            // listed.
            if (aDecImg == null)
            {
                aDecImg = new Plane.DecImg[] { Plane.DecImg.IMAGEIO, Plane.DecImg.FreeImage, Plane.DecImg.CharLs, };
            }
            // Copied into a list so tried decoders can be removed from the front.
            List<Plane.DecImg> lisDecImg = new List<Plane.DecImg>(aDecImg);

            try
            {
                // A decoder that fails adds its message and the next one is tried. A later success
                // does not remove those messages, so strError may still hold text after a load
                // that returns false.
                while (0 < lisDecImg.Count)
                {
                    Plane.DecImg decImg = lisDecImg[0];
                    lisDecImg.RemoveAt(0);

                    switch (decImg)
                    {
                        case Plane.DecImg.CharLs:
                            m_plImg = Plane.calcPlaneFromBstrImgByCharLs(bs, Plane.Bool3.depend_, 1.0, 0.0, out strMsState);
                            if (strMsState != null) { addError(strMsState); }
                            break;
                        case Plane.DecImg.FreeImage:
                            m_plImg = Plane.calcPlaneFromBstrByFreeImage(bs, false, 1.0, 0.0, out strMsState);
                            if (strMsState != null) { addError(strMsState); }
                            break;
                        case Plane.DecImg.IJGless:
                            m_plImg = Plane.calcPlaneFromBstrImgByIjgLess(bs, false, 1.0, 0.0, out strMsState);
                            if (strMsState != null) { addError(strMsState); }
                            break;
                        // Every value not named above, IMAGEIO included, goes to the .NET decoder.
                        default:
                            m_plImg = Plane.calcPlaneFromBstrByDotNet(bs, out strMsState);
                            if (strMsState != null) { addError(strMsState); }
                            break;
                    }
                    // m_plImg is overwritten on each attempt, so after all decoders fail it is
                    // null, not the plane from an earlier load.
                    if (m_plImg != null) { break; }
                }
            }
            catch (Exception ex)
            {
                // An exception from any decoder ends the loop at once, so the decoders still in
                // the list are not tried.
                addError(dcmFile_str.loadFile_FileReadError + "\n" +
                    string.Format(dcmFile_str._FILE, strFileArg) + "\n" +
                    string.Format(dcmFile_str._EX_MSG, ex.Message) + "\n" +
                    ex.StackTrace + "\n");
                return true;
            }
            if (m_plImg == null) { return true; }

            return false;
        }

        public Plane plImg { get { return m_plImg; } }
    }
}
