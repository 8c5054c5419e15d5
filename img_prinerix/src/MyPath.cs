/*
 * Thin wrappers over System.IO.Path for the file name, the extension, the path without its
 * extension and the temp folder.
 */
using System.IO;

namespace FileSysPrinerix {
/// <summary>パスの操作</summary>
public static class MyPath {
	/// <summary>パスのファイル名(フォルダ名)部分</summary>
	public static string strNameFileFromPath(string strPathArg) { return Path.GetFileName(strPathArg); }
	/// <summary>拡張子(.付き)</summary>
	public static string strExtFromFile(string strPathArg) { return Path.GetExtension(strPathArg); }
	/// <summary>拡張子を除いたパス</summary>
	public static string strPathStemFromFile(string strPathArg) {
		// Cuts the extension's length off the end: "a/b.combi" gives "a/b", and a path with no
		// extension comes back whole.
		return strPathArg.Substring(0, strPathArg.Length - Path.GetExtension(strPathArg).Length);
	}
	/// <summary>一時フォルダ(末尾の区切り無し)</summary>
	public static string strPathDirTmp { get { return Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar); } }
} // class MyPath
} // namespace FileSysPrinerix
