/*
 * Builds the Gamma menu tree from a directory: each subdirectory becomes a submenu filled by a
 * recursive call, and each .gamma file becomes a clickable item holding its path. Item labels come
 * from a localized menu.<culture>.txt first, then menu.txt, then the file or directory name. Every
 * item gets a name of "menuGam" plus that file or directory name. Each file item shows the .ico
 * beside its .gamma file; if that is missing and the directory grants write rights, an icon is
 * made in the temp directory and copied into place through an elevated helper. getGamma later
 * loads the Gamma file named by the item the user clicked.
 */
using System;
using System.Windows.Forms;

using misc;

namespace img_prinerix {
  /// <summary>
  /// pathファイル名を追加したMenuItem。
  /// </summary>
  public class MenuItemGam : ToolStripMenuItem {
    /// <summary>
    /// Gammaファイルパス。
    /// </summary>
    public string  strPathGamma;

    /// <summary>
    /// Gamma取得。MenuItemGamの中身を見てファイルから読み込む。
    /// </summary>
    /// <param name="gamMenuArg">クリックされたメニュー、MenuItemGam</param>
    /// <param name="frmArg">エラーメッセージを表示するフォーム。</param>
    public static Gamma  getGamma(MenuItemGam  gamMenuArg, Form  frmArg) {
      if (gamMenuArg == null)  return  null;

      // ファイルからGamma取得。
      string  strPath = gamMenuArg.strPathGamma;
      string  strMsg;
      // A non-null message means loading reported something, which is shown with the form's title
      // as the caption; the returned gamma is passed back either way.
      Gamma  gamma = Gamma.loadFromFile(strPath, out strMsg);
      if (strMsg != null)  MessageBox.Show(frmArg, strMsg, frmArg.Text);
      return  gamma;
    }

    /// <summary>
    /// ディレクトリから、Gamma処理メニューMenuItemGamの配列要素を得ます。
    /// Gamma処理メニューは、ディレクトリ構造に従ったものになり、内容は.gammaファイルと.icoファイルから得られます。
    /// .icoファイルが存在しなければ、.gammaファイルから作成します。
    /// なお、パス上に"menu.txt"、あるいはパス上に"menu.xx(言語名).txt"があったら、それらから各ディレクトリ、ファイルのメニュー名を読みます。
    /// </summary>
    public static MenuItemGam[]  getAMenuGamFromDir(string  strDirGamArg, EventHandler  eveArg, Form  frmArg) {
      if (strDirGamArg == null)                    return  null;
      if (strDirGamArg.Length < 1)                 return  null;
      if (!System.IO.Directory.Exists(strDirGamArg))  return  null;

      // メニュー名を読みます。
      string  strPathMenuTxt = strDirGamArg + @"\menu.txt";
      var  diMenuJpn = Share.getDic(strPathMenuTxt);
      
      System.Collections.Generic.Dictionary<string, string>  diMenuLoc = null;
      string  strPathTxtLoc =
        strDirGamArg + @"\menu." + System.Threading.Thread.CurrentThread.CurrentUICulture.Name + ".txt";
      if (!System.IO.File.Exists(strPathTxtLoc)) {
        strPathTxtLoc =
          strDirGamArg + @"\menu." + System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName + ".txt";
      }
      if (System.IO.File.Exists(strPathTxtLoc)) diMenuLoc = Share.getDic(strPathTxtLoc);

      // 作成するメニュー。
      System.Collections.Generic.List<MenuItemGam>  agmMenu = new System.Collections.Generic.List<MenuItemGam>();

      // ディレクトリを入り子に展開しています。
      string[]  astrDirGam = System.IO.Directory.GetDirectories(strDirGamArg);
      System.Array.Sort(astrDirGam);
      foreach (string  strPathDirGam_i in astrDirGam) {
        string  name = FileSysPrinerix.MyPath.strNameFileFromPath(strPathDirGam_i);
        string  strTextMenu = null;
        if (diMenuLoc != null && diMenuLoc.ContainsKey(name))  strTextMenu = diMenuLoc[name];
        // Label priority is the localized file, then menu.txt, then the raw directory name.
        if (strTextMenu == null && diMenuJpn != null && diMenuJpn.ContainsKey(name))  strTextMenu = diMenuJpn[name];
        if (strTextMenu == null)  strTextMenu = name;

        MenuItemGam  smi = new MenuItemGam();
        smi.Text = strTextMenu;
        smi.Name = "menuGam" + name;
        // Recursion builds this subdirectory's own submenus and file items under the new item, so
        // the tree follows the folder structure to any depth.
        smi.DropDownItems.AddRange(getAMenuGamFromDir(strPathDirGam_i, eveArg, frmArg));
        agmMenu.Add(smi);
      }
      {
        // .gammaファイルfor処理をします。
       string[] astrPathGam;
       string[] astrPathGamAll = System.IO.Directory.GetFiles(strDirGamArg);
       {
        var  astrPath = new System.Collections.Generic.List<string>();
        foreach (var  strPathGamAll_i in astrPathGamAll) {
          // EndsWith here is case-sensitive, so a file ending in .GAMMA is not listed.
          if (!strPathGamAll_i.EndsWith(".gamma"))  continue;
          astrPath.Add(strPathGamAll_i);
        }
        astrPath.Sort();
        astrPathGam = astrPath.ToArray();

        // The access check runs lazily, at most once per directory, and only when some .gamma file
        // lacks its .ico.
        bool  isAccessModeFlagDone = false;
        bool  isUserWritable = false;

        // .gammaファイルを処理します。
        foreach (string  strPathGam_i in astrPathGam) {
          // メニュー名。
          string  nameGam = FileSysPrinerix.MyPath.strNameFileFromPath(strPathGam_i);
          string  strTextMenu = null;
          if (diMenuLoc != null && diMenuLoc.ContainsKey(nameGam))  strTextMenu = diMenuLoc[nameGam];
          if (strTextMenu == null && diMenuJpn != null && diMenuJpn.ContainsKey(nameGam))  strTextMenu = diMenuJpn[nameGam];
          // Without a label entry, the label is strPathStemFromFile applied to the file name.
          if (strTextMenu == null)  strTextMenu = FileSysPrinerix.MyPath.strPathStemFromFile(nameGam);

          // Menuに加えます。
          string  strPathIco = FileSysPrinerix.MyPath.strPathStemFromFile(strPathGam_i) + ".ico";
          MenuItemGam  smi = new MenuItemGam();
          smi.strPathGamma = strPathGam_i;
          // Every file item gets the same handler, which can pass the sender to getGamma to load
          // that item's file.
          smi.Click += eveArg.Invoke;
          smi.Text = strTextMenu;
          smi.Name = "menuGam" + nameGam;

          // strPathIco系の処理。静的な.icoが無ければ、.gammaから作成。
          string  strPathIcoTmp = FileSysPrinerix.MyPath.strPathDirTmp + @"\" +  FileSysPrinerix.MyPath.strNameFileFromPath(strPathIco);
          if (!System.IO.File.Exists(strPathIco)) {
            // アクセスフラグを確認しています。一回だけします。
            try {
              if (!isAccessModeFlagDone) {
                System.IO.DirectoryInfo  dirInfo = new System.IO.DirectoryInfo(strDirGamArg);
                System.Security.AccessControl.DirectorySecurity  dirSec = dirInfo.GetAccessControl();
                System.Security.AccessControl.AuthorizationRuleCollection  rules =
                  dirSec.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount));
                foreach (System.Security.AccessControl.FileSystemAccessRule  fsar  in  rules) {
                  // The first rule whose rights include the WriteData bit sets the flag; the
                  // rule's allow or deny type and its account are not examined.
                  if ( 0 < (  (int)fsar.FileSystemRights  &  (int)System.Security.AccessControl.FileSystemRights.WriteData )) {
                    isUserWritable = true;
                    break;
                  }
                }
                isAccessModeFlagDone = true;
              }

              // 書込み権限があれば、アイコンを作成します。
              if (isUserWritable) {
                // When makeIconFromFileGamma returns false, runas_cp.exe is run elevated with the
                // temp icon path and the final icon path, quoted; if that reports failure it is
                // run once more with the last flag set to true.
                if (!Gamma.makeIconFromFileGamma(strPathGam_i, strPathIcoTmp, frmArg)) {
                  string strAppRun =  System.IO.Path.Combine(Application.StartupPath, "runas_cp.exe");
                  bool isDone =
                    Share.RunElevated(strAppRun, "\"" + strPathIcoTmp +"\" \"" + strPathIco +  "\"", frmArg, true, false, false);
                  if (!isDone) {
                    Share.RunElevated(strAppRun, "\"" + strPathIcoTmp +"\" \"" + strPathIco +  "\"", frmArg, true, false, true);
                  }
                }
              }
            } catch {}
          }
          // Any exception in the icon step is swallowed, so the item is still added, just without
          // an image if no .ico exists by now.
          if (System.IO.File.Exists(strPathIco)) {
            smi.Image = new System.Drawing.Bitmap(strPathIco);
          }


          agmMenu.Add(smi);
        }
        // Subdirectory submenus come first, then file items, each group sorted by path.
        return  agmMenu.ToArray();
       }
      }
    }
  }  // public class MenuItemGam {
}
