/*
 * Holds fixed English message texts as constants. _FILE and _EX_MSG carry a {0} placeholder for
 * string.Format, and the loadFile_ entries are plain sentences.
 */
namespace dcm_lib
{
    /// <summary>ImgFileのエラー文</summary>
    public static class dcmFile_str
    {
        public const string _FILE = "File: {0}";
        public const string _EX_MSG = "Exception: {0}";
        public const string loadFile_FileNotFound = "The file was not found.";
        public const string loadFile_FileOpenError = "The file could not be opened.";
        public const string loadFile_FileReadError = "The file could not be read as an image.";
    }
}
