/*
 * Holds a window level and window width pair as doubles, with a flag for whether it was ever set,
 * and offers integer, decimal and max/min views of it. Instances come from defaults, explicit
 * values, a max/min pair or a "wl,ww" string. No public member changes an instance after it is
 * built: the modifier methods return new objects. saveAs writes a '#' header line and then the
 * ToString text, and loadFromFile reads the first non-'#' line back through the string
 * constructor, so the two round-trip.
 */
using buf_prinerix;
using System;
using System.Globalization;
using System.IO;

namespace img_prinerix{
  /*******************************************
   * WL（ウインドウ・レベル） /WW（ウインドウ幅）の情報を保持。
   * 
   * CornerStoneImageEditor2(）での利用を想定しているため、表示濃度反転に関する挙動をあわせている。
   * 
   * WL/WW 周りについては、DICOM PS 3.3 C.11.2.1.2 に説明があります。
   * 
   * ******************************************/
  public class Wlww{

    /// <summary>
    /// These defaults span 0..255: dMin = 127.5 - 255/2 = 0 and dMax = 127.5 + 255/2 = 255.
    /// </summary>
    public const double D_WL_DEF = 127.5d;
    public const double D_WW_DEF = 255d;




    //members-----------------------

    //WW/WLが未設定の場合はtrue,
    //公称WL/WW（8bitデータ、0-255）で設定された場合はfalseになる。

    // CornerStoneImageEditor2 では、今は、起動時にファイル読み込み前に
    // m_isUnset はtrueだが、
    // 起動後にドキュメントを読むと m_isUnset が false になってしまう。。。


    // 公称WL/WWではない場合、この属性は意味を持たない。
    private bool m_isUnset;
    private double m_dWl;
    private double m_dWw;

    //--------------------------------





    //statics------------------------

    //最大値、最小値から、wl,wwを割り出して返す。
    //たまにWL/WLで与えられていないものが存在するので
    public static Wlww wlwwMaxMin(double dMaxArg, double dMinArg)
    {
      // The width is negative when max is below min; it is not swapped.
      double dWw = dMaxArg - dMinArg;
      // A width within ±0.001 of zero becomes the default 255, so max == min never gives a
      // zero-width window. For example, max = min = 100 gives WL 100, WW 255.
      if( (-0.001 < dWw) && (dWw < 0.001) )
      {
        dWw = img_prinerix.Wlww.D_WW_DEF;
      }
      // Example: max 255 and min 0 give WL 127.5 and WW 255.
      return new Wlww( ( dMaxArg  + dMinArg ) / 2,  dWw);
    }

    //--------------------------------



    //constructors-------------------


    public Wlww(){
      // Only this constructor leaves the instance marked unset.
      m_isUnset = true;
      m_dWl = D_WL_DEF;
      m_dWw = D_WW_DEF;
    }

    public Wlww(Wlww clone){
      m_isUnset = clone.m_isUnset; //コピーしてみる
      m_dWl = clone.m_dWl;
      m_dWw = clone.m_dWw;
    }

    //デフォルトは公称を想定する。
    public Wlww(int iWlArg, int iWwArg):this((double)iWlArg, (double)iWwArg){
    }

    public Wlww(double dWlArg, double dWwArg){
      m_isUnset = false;
      m_dWl = dWlArg;
      m_dWw = dWwArg;
    }

    //整数で表された文字列から、WLWWを復元する
    public Wlww(string strArg)
    {
      // Defaults are set first so that a missing or unparsable field keeps them. The instance
      // still counts as set even if both fields fall back.
      m_dWl = D_WL_DEF;//初期化
      m_dWw = D_WW_DEF;//初期化
      m_isUnset = false;
      char[] aryDilimeter = {','};
      string[] splitted_str = strArg.Split(aryDilimeter);

      // With fewer than two comma-separated fields, both defaults stay. Fields after the second
      // are ignored.
      if(splitted_str.Length < 2)
      {
        return;
      }

      // A failed TryParse writes 0 to the out field, so the default is put back. For example,
      // "abc,300" gives WL 127.5 and WW 300.
      if(!double.TryParse(splitted_str[0], NumberStyles.Float, CultureInfo.InvariantCulture, out m_dWl)){ m_dWl = D_WL_DEF; }
      if(!double.TryParse(splitted_str[1], NumberStyles.Float, CultureInfo.InvariantCulture, out m_dWw)){ m_dWw = D_WW_DEF; }

    }

    //--------------------------------




    //methods------------------------

    public Wlww duplicateData()
    {
      Wlww rslt = new Wlww();
      rslt.m_dWl = this.m_dWl;
      rslt.m_dWw = this.m_dWw;
      rslt.m_isUnset = this.m_isUnset;
      return rslt;
    }



    //property-----------------------
    public bool isUnset
    {
      get
      {
        return m_isUnset;
      }
    }


    public double dWl
    {
      get{
        return m_dWl;
      }
    }
    public Int32 iWl
    {
      get{
        // The cast truncates toward zero, so the default 127.5 reads as 127.
        return (Int32)dWl;
      }
    }
    public decimal decWl
    {
      get{
        // The value is clamped to the decimal range so the decimal cast cannot overflow.
        return ( (double)decimal.MaxValue < m_dWl ? decimal.MaxValue : ( (double)decimal.MinValue > m_dWl ? decimal.MinValue : (decimal)m_dWl ) );
      }
    }
    public double dWw
    {
      get{
        return m_dWw;
      }
    }
    public Int32 iWw
    {
      get{
        return (Int32)dWw;
      }
    }
    public decimal decWw
    {
      get{
        return ( (double)decimal.MaxValue < m_dWw ? decimal.MaxValue : ( (double)decimal.MinValue > m_dWw ? decimal.MinValue : (decimal)m_dWw ) );
      }
    }

    public double dMax { 
      get{
        // With WL 100 and WW 50, dMax is 125 and dMin is 75.
        return m_dWl + (m_dWw/2d);
      }
    }
    public decimal decMax
    {
      get{
        double dTmp = dMax;
        return ( (double)decimal.MaxValue < dTmp ? decimal.MaxValue : ( (double)decimal.MinValue > dTmp ? decimal.MinValue : (decimal)dTmp ) );
      }
    }
    public double dMin { 
      get{
        return m_dWl - (m_dWw/2d);
      }
    }
    public decimal decMin
    {
      get{
        double dTmp = dMin;
        return ( (double)decimal.MaxValue < dTmp ? decimal.MaxValue : ( (double)decimal.MinValue > dTmp ? decimal.MinValue : (decimal)dTmp ) );
      }
    }

    public Wlww modifiedWith(double dWlArg, double dWwArg)
    {
      // The arguments are deltas added to the current values, not absolute values.
      Wlww udtRslt = new Wlww(this.dWl + dWlArg, this.dWw + dWwArg);
      udtRslt.m_isUnset = false;
      return udtRslt;
    }

    public Wlww modifiedWithMax(double dMaxArg)
    {
      // This keeps the current minimum. From the defaults, a max of 200 gives WL 100 and WW 200,
      // and a max equal to dMin falls back to width 255.
      return wlwwMaxMin(dMaxArg , dMin);
    }
    public Wlww modifiedWithMin(double dMinArg)
    {
      return wlwwMaxMin(dMax, dMinArg);
    }

    //-----------------------------



    //override-----------------------
    public override string ToString()
    {
      // Invariant culture keeps '.' as the decimal mark, so it cannot clash with the ',' separator
      // that the string constructor splits on.
      return m_dWl.ToString(CultureInfo.InvariantCulture) + "," + m_dWw.ToString(CultureInfo.InvariantCulture);
    }

    //-----------------------------



    //file processor----------

    //指定されたファイルにWLWW情報を保存する
    public bool saveAs(string strPathArg, out string strErrOut)
    {
      //nullチェック
      if(strPathArg == null)
      {
        // A null path throws instead of reporting through strErrOut.
        throw new ArgumentNullException("strPathArg");
      }

      strErrOut = null;
      StreamWriter stwrFile = null;
      try{
        stwrFile = new StreamWriter(strPathArg);
        stwrFile.WriteLine("# WL/WW");
        stwrFile.WriteLine(this.ToString());
        stwrFile.Flush();
        stwrFile.Close();
        stwrFile.Dispose();
      }catch(Exception exExeption){
        strErrOut = "img_prinerix.Wlww.saveAs(): " + exExeption.Message + "\n" + exExeption.StackTrace;
        // The return value is reversed: true means failure, with the message and stack trace in
        // strErrOut, and false means success.
        return true;
      }
      return false;
    }

    //指定されたファイルからWLWW情報を読み出す
    //失敗したならnullを返す
    public static Wlww loadFromFile(string strPathArg, out string strErrOut)
    {
      //nullチェック
      if(strPathArg == null)
      {
        throw new ArgumentNullException("strPathArg");
      }

      strErrOut = null;
      StreamReader stReader = null;
      try{

        stReader = new StreamReader(strPathArg);

        string strTmp;
        while( (strTmp = stReader.ReadLine()) != null )
        {
          // The '#' test runs before Trim, so an indented comment line is not skipped.
          if( strTmp.StartsWith("#") ){ continue; }
          strTmp = strTmp.Trim();
          // The first non-comment line decides the result, even if it is blank (which gives set
          // defaults). The finally block still closes the reader after this return.
          return new Wlww(strTmp);                                       
        }

      }catch(Exception exExeption){  
        strErrOut = "img_prinerix.Wlww.loadFromFile(): " + exExeption.Message + "\n" + exExeption.StackTrace;
      }finally{
        if(stReader != null)
        {
          stReader.Close();
          stReader.Dispose();
        }
      }
      // Reached when the file has no data line or when an exception occurred. strErrOut is
      // non-null only in the exception case.
      return null;
    }

    //-----------------------------

  }
}
