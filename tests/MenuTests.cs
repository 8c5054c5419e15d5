/*
 * Builds menu items from folders of gamma and combi files and checks their captions, order,
 * submenus, icons, click routing and the values loaded from a clicked item. Captions come from
 * menu.txt or a culture-specific menu file, and otherwise from the file name without its
 * extension.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using img_prinerix;
using Xunit;

// メニューのコードは「\」でパスを作るのでMONO_IOMAP=allで動かす
public class MenuTests {
	/// <summary>
	/// A fresh temporary folder for each call keeps runs from seeing each other's files.
	/// </summary>
	static string strDirOf(string strName) {
		return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), strName + Path.GetRandomFileName())).FullName;
	}

	[Fact]
	public void menuGamFromDir() {
		string strDir = strDirOf("gam");
		// Only .gamma files and subfolders become items, so x.txt and menu.txt do not; menu.txt
		// lines are name=caption, and # lines are ignored.
		Directory.CreateDirectory(Path.Combine(strDir, "sub"));
		File.WriteAllText(Path.Combine(strDir, "sub", "s.gamma"), "# gamma\n1.0\n");
		File.WriteAllText(Path.Combine(strDir, "b.gamma"), "# gamma\n2.0\n");
		File.WriteAllText(Path.Combine(strDir, "c.gamma"), "0.5\n");
		File.WriteAllText(Path.Combine(strDir, "x.txt"), "not a menu item\n");
		File.WriteAllText(Path.Combine(strDir, "menu.txt"), "# name=caption\nb.gamma=Bee\nsub=Subfolder\n");
		Form frm = new Form();
		// c.ico is written before the menu is built, and c is the item expected to show a 32-pixel
		// image while b has none; a return of false means the icon was made.
		Assert.False(Gamma.makeIconFromFileGamma(Path.Combine(strDir, "c.gamma"), Path.Combine(strDir, "c.ico"), frm));

		object objClicked = null;
		MenuItemGam[] amenu = MenuItemGam.getAMenuGamFromDir(strDir, (o, e) => objClicked = o, frm);
		// The subfolder comes first, then the files; c has no caption line and shows its base
		// name.
		Assert.Equal(new[] { "Subfolder", "Bee", "c" }, Array.ConvertAll(amenu, m => m.Text));
		Assert.Equal("s", amenu[0].DropDownItems[0].Text);
		Assert.Null(amenu[1].Image);
		Assert.Equal(32, amenu[2].Image.Width);

		// PerformClick passes the item itself as sender to the handler given to
		// getAMenuGamFromDir.
		amenu[1].PerformClick();
		Assert.Same(amenu[1], objClicked);
		Gamma gamma = MenuItemGam.getGamma((MenuItemGam)objClicked, frm);
		// The table loaded for 256 levels must equal one built directly from 2.0.
		Assert.Equal(new Gamma(2.0).getAiGammaByIDep(256), gamma.getAiGammaByIDep(256));
		Assert.Null(MenuItemGam.getGamma(null, frm));
		// A null item and a missing folder both give null.
		Assert.Null(MenuItemGam.getAMenuGamFromDir(strDir + "missing", null, frm));

		string strMsg;
		File.WriteAllText(Path.Combine(strDir, "broken.gamma"), "two point two\n");
		// Unparsable text gives null and a message that names the file, and making an icon from
		// that file returns true.
		Assert.Null(Gamma.loadFromFile(Path.Combine(strDir, "broken.gamma"), out strMsg));
		Assert.Contains("broken.gamma", strMsg);
		Assert.True(Gamma.makeIconFromFileGamma(Path.Combine(strDir, "broken.gamma"), Path.Combine(strDir, "broken.ico"), frm));
	}

	[Fact]
	public void menuCombiFromDir() {
		string strDir = strDirOf("combi");
		Directory.CreateDirectory(Path.Combine(strDir, "sub"));
		// Each combi line holds spin, mirror, invert, WL and WW; a.png is not a combi file and
		// makes no item.
		File.WriteAllText(Path.Combine(strDir, "sub", "s.combi"), "0,false,false,127.5,255\n");
		File.WriteAllText(Path.Combine(strDir, "n.combi"), "# spin,mirror,invert,WL,WW\n1,true,false,40,400\n");
		File.WriteAllText(Path.Combine(strDir, "a.png"), "");
		File.WriteAllText(Path.Combine(strDir, "menu.txt"), "n.combi=Narrow\n");
		File.WriteAllText(Path.Combine(strDir, "menu.ja.txt"), "n.combi=狭い\nsub=サブ\n");
		Form frm = new Form();
		// The UI culture is switched to ja-JP only around the call and restored in finally, so
		// later code keeps the original culture even if the call throws.
		CultureInfo ciUi = Thread.CurrentThread.CurrentUICulture;
		object objClicked = null;
		MenuItemCombi[] amenu;
		try {
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
			amenu = MenuItemCombi.getAMenuCombiFromDir(strDir, (o, e) => objClicked = o, frm);
		} finally {
			Thread.CurrentThread.CurrentUICulture = ciUi;
		}
		// Under ja-JP the captions come from menu.ja.txt; once the culture is restored, the same
		// folder gives the menu.txt caption Narrow.
		Assert.Equal(new[] { "サブ", "狭い" }, Array.ConvertAll(amenu, m => m.Text));
		Assert.Equal("s", amenu[0].DropDownItems[0].Text);
		Assert.Equal("Narrow", MenuItemCombi.getAMenuCombiFromDir(strDir, (o, e) => { }, frm)[1].Text);

		amenu[1].PerformClick();
		Combi cmb = MenuItemCombi.getCombi((MenuItemCombi)objClicked, frm);
		Assert.Equal(1, cmb.iSpin);
		Assert.True(cmb.isMirror);
		Assert.False(cmb.isInv);
		Assert.Equal(400, cmb.wlww.dWw);

		string strMsg;
		File.WriteAllText(Path.Combine(strDir, "broken.combi"), "1,maybe,false,40,400\n");
		// A non-boolean field or a missing file gives null with a message.
		Assert.Null(Combi.loadFromFile(Path.Combine(strDir, "broken.combi"), out strMsg));
		Assert.Contains("broken.combi", strMsg);
		Assert.Null(Combi.loadFromFile(Path.Combine(strDir, "none.combi"), out strMsg));
		Assert.NotNull(strMsg);
	}
}
