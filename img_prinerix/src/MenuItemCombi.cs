/*
 * Builds a WinForms menu tree from a folder of .combi files, and loads the Combi that a clicked
 * item points to. getAMenuCombiFromDir walks the folder recursively. Each subfolder becomes a
 * submenu, and each .combi file becomes a leaf item that stores its path in strPathCombi and
 * raises the caller's click handler. Labels come from a culture-specific menu text file first,
 * then menu.txt, then the file or folder name. getCombi takes such a leaf item, loads the file at
 * its stored path and shows any warning in a dialog.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;

namespace img_prinerix {
/// <summary>Combiファイルのパスを書いておけるメニューアイテム</summary>
/// <remarks>
/// 綺麗にコードを書くためにクラスに分割する．余計な操作は他所に分けてここでは作っただけにする；ここはWindows依存部分
/// なので他OS用の対処のため．
/// ファイル名(フォルダ名)から「.combi」を取ったものを，メニューに表示する．項目を追加したいとき，internationalizedに対処
/// したいとき等はフォルダ内のmenu.txtファイルを書き換える</remarks>
public class MenuItemCombi : ToolStripMenuItem {
/// <summary>このメニュー項目に対応するCombiファイルのパス</summary>
public string strPathCombi = null;

/// <summary>メニューアイテムに設定されたパスからCombiを読み込んで返す</summary>
/// <param name="CombiMenuArg">MenuItemCombiオブジェクトそのもの</param>
/// <param name="frmArg">親フォーム．ダイアログボックスのため</param>
/// <permission cref="System.Security.Permissions.FileIOPermission">P-06 can open</permission>
/// <permission cref="System.Security.Permissions.EnvironmentPermission">P-02 out work</permission>
public static Combi getCombi(MenuItemCombi CombiMenuArg, Form frmArg) {
	// A null item gives null without touching the form or the file system.
	if (CombiMenuArg == null) {
		return null;
	}
	string strPath = CombiMenuArg.strPathCombi;
	string strMsgWrn = null;
	Combi cmb1 = Combi.loadFromFile(strPath, out strMsgWrn);
	// loadFromFile reports problems through strMsgWrn, and the Combi is returned even when a
	// warning appears. frmArg is both the dialog owner and the source of its caption, so it must
	// be non-null whenever a warning can occur.
	if ( ! (strMsgWrn == null)) {
		// ファイル読み込みか内容解析で不具合が出た．ダイアログを出す
		MessageBox.Show(frmArg, strMsgWrn, frmArg.Text);
	}
	return cmb1;
}

/// <summary>指定フォルダからcombiファイルを拾い出して配列で返す．フォルダも拾いメニューの階層になる</summary>
/// <param name="strDirCombiArg">Combiファイルのあるフォルダ</param>
/// <param name="eveArg">ファイル項目がクリックされたときのイベントハンドラ</param>
/// <param name="frmArg">親フォーム．ダイアログボックスのため</param>
/// <remarks>combiにpngやjpgその他も混ざっている</remarks>
/// <permission cref="System.Security.Permissions.EnvironmentPermission">P-02 out work</permission>
/// <permission cref="System.Security.Permissions.SecurityPermission">P-14 static init members</permission>
/// <permission cref="System.Security.Permissions.FileIOPermission">P-05 branch(file,dir)</permission>
public static MenuItemCombi[] getAMenuCombiFromDir(string strDirCombiArg, EventHandler eveArg, Form frmArg) {

	// A null, empty or nonexistent folder gives null rather than an empty array.
	if (strDirCombiArg == null) {
		return null;
	}
	if (strDirCombiArg.Length < 1) {
		return null;
	}
	if ( ! Directory.Exists(strDirCombiArg)) {
		return null;
	}

	// menu.txt holds the fallback labels, keyed by the same names the loops below look up; a null
	// dictionary is tolerated there.
	string strPathTxtUiArc = strDirCombiArg + "\\menu.txt";
	System.Collections.Generic.Dictionary<string, string> dtoUiArc = misc.Share.getDic(strPathTxtUiArc);

	System.Collections.Generic.Dictionary<string, string> dtoUiLoc = null;
	// For a UI culture named ja-JP this first tries menu.ja-JP.txt and, if that is absent,
	// menu.ja.txt; if neither exists, dtoUiLoc stays null and only menu.txt is used.
	string strPathTxtUiLoc =
	 strDirCombiArg + "\\menu."
	 + Thread.CurrentThread.CurrentUICulture.Name
	 + ".txt";
	if ( ! File.Exists(strPathTxtUiLoc)) {
		// 地域を除いて言語だけで探す
		strPathTxtUiLoc =
		 strDirCombiArg + "\\menu."
		 + Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName
		 + ".txt";
	}
	if (File.Exists(strPathTxtUiLoc)) {
		dtoUiLoc = misc.Share.getDic(strPathTxtUiLoc);
	}

	System.Collections.Generic.List<MenuItemCombi> lis1 = new System.Collections.Generic.List<MenuItemCombi>();

	// Subfolders come first, sorted by path. Each becomes a submenu whose children come from a
	// recursive call with the same handler and form. Folder items get no click handler and keep
	// strPathCombi null.
	string[] aStrDir = Directory.GetDirectories(strDirCombiArg);
	Array.Sort(aStrDir);
	foreach (string strPathDirIn in aStrDir) {
		string strNameFolder = FileSysPrinerix.MyPath.strNameFileFromPath(strPathDirIn);
		string strUiForFolder = null;
		// Label priority: the localized file, then menu.txt, then the raw folder name.
		if (dtoUiLoc != null && dtoUiLoc.ContainsKey(strNameFolder)) {
			strUiForFolder = dtoUiLoc[strNameFolder];
		}
		if (strUiForFolder == null && dtoUiArc != null && dtoUiArc.ContainsKey(strNameFolder)) {
			strUiForFolder = dtoUiArc[strNameFolder];
		}
		if (strUiForFolder == null) {
			strUiForFolder = strNameFolder;
		}
		MenuItemCombi mb1 = new MenuItemCombi();
		mb1.Text = strUiForFolder;
		mb1.Name = "menuCombi" + strNameFolder;
		mb1.DropDownItems.AddRange(getAMenuCombiFromDir(strPathDirIn, eveArg, frmArg));
		lis1.Add(mb1);
	}

	string[] aStrFile = Directory.GetFiles(strDirCombiArg);
	System.Collections.Generic.List<string> lisStrCombiFile = new System.Collections.Generic.List<string>();
	foreach (string strPathFile in aStrFile) {
		// The extension test is case-insensitive, so X.COMBI also qualifies; all other files in
		// the folder are skipped.
		if (strPathFile.ToLower().EndsWith(".combi")) {
			lisStrCombiFile.Add(strPathFile);
		}
	}
	// Files are added after every folder, in sorted order.
	lisStrCombiFile.Sort();
	foreach (string strPathCombi in lisStrCombiFile) {
		string strNameFile = FileSysPrinerix.MyPath.strNameFileFromPath(strPathCombi);
		string strUiForFile = null;
		if (dtoUiLoc != null && dtoUiLoc.ContainsKey(strNameFile)) {
			strUiForFile = dtoUiLoc[strNameFile];
		}
		if (strUiForFile == null && dtoUiArc != null && dtoUiArc.ContainsKey(strNameFile)) {
			strUiForFile = dtoUiArc[strNameFile];
		}
		if (strUiForFile == null) {
			// With no label in either text file, the item shows what strPathStemFromFile returns
			// for the name.
			strUiForFile = FileSysPrinerix.MyPath.strPathStemFromFile(strNameFile);
		}
		MenuItemCombi mb1 = new MenuItemCombi();
		mb1.strPathCombi = strPathCombi;
		// Only file items get the handler. Passing eveArg.Invoke as a method group forwards the
		// item itself as sender, so the handler can hand it to getCombi.
		mb1.Click += eveArg.Invoke;
		mb1.Text = strUiForFile;
		mb1.Name = "menuCombi" + strNameFile;
		lis1.Add(mb1);
	}

	return lis1.ToArray();
}
} // class MenuItemCombi: 2013.02.18.0501

} // namespace img_prinerix
