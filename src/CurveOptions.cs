/*
 * Holds the chart's display and behaviour settings as bindable properties. Each setter hands its
 * backing field by reference to PropertyChangedExtensions.SetProperty along with a name string,
 * and that string is what change listeners receive. Most backing fields are public, so writing
 * them directly skips notification and any rule in the setter. OneCurveMode is the only setter
 * that also changes another property. selectedColumn, dataColumns and createdAt have no wrapping
 * property at all.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvnoVan;

public class CurveOptions : ObservableObject
{
  private string versionNotNotice = "";
  public bool isFirstRowNamed;
  /// <summary>
  /// Starts at -1, which is below every valid list index. Changes to it raise no notification
  /// because no property wraps it.
  /// </summary>
  public int selectedColumn = -1;
  /// <summary>
  /// Created with the object, so it is non-null unless reassigned. Adding or removing columns
  /// raises no property change.
  /// </summary>
  public List<DataColStruct> dataColumns = new List<DataColStruct>();
  /// <summary>
  /// All the visibility and interaction flags from here to mouseValVisible start true. A new
  /// instance therefore shows every element and allows drag, scale and truncate until something
  /// turns one off.
  /// </summary>
  public bool topHeadVisible = true;
  public bool vValSegVisible = true;
  public bool leftHeadVisible = true;
  public bool bottomHeadVisible = true;
  public bool hValSegVisible = true;
  public bool hScrollVisible = true;
  public bool gridVisible = true;
  public bool dragAllowed = true;
  public bool scaleAllowed = true;
  public bool truncateAllowed = true;
  public bool mouseValVisible = true;
  /// <summary>
  /// This flag, oneCurveFlag and hexModeFlag start false. Writing oneCurveFlag directly skips the
  /// OneCurveMode rule that clears ManualAssign.
  /// </summary>
  public bool manualAssignFlag;
  public bool oneCurveFlag;
  public bool hexModeFlag;
  /// <summary>
  /// Holds the enum's default value until HexModeType is set.
  /// </summary>
  public HexType hexType;
  /// <summary>
  /// Window size and maximized state are private, so only the notifying properties can change them.
  /// </summary>
  private double winWidth;
  private double winHeight;
  private bool isMaxState;
  private int ut;
  public bool autoAdaptFlag;
  private bool isRealTimeCurve;
  private bool pause;
  /// <summary>
  /// Captured once, in local time, when the instance is constructed.
  /// </summary>
  public DateTime createdAt = DateTime.Now;

  /// <summary>
  /// Notifies under its own spelling, isFirstRow2Nmae, so any binding or listener must use that
  /// exact name.
  /// </summary>
  public bool isFirstRow2Nmae
  {
    get
    {
      return this.isFirstRowNamed;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      // The field is passed by ref, so the value is stored inside SetProperty rather than here.
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.isFirstRowNamed, value, this.GetRaisePropertyChanged(), "isFirstRow2Nmae");
    }
  }

  /// <summary>
  /// This property and the show and allow properties after it share one pattern: the getter returns
  /// the field, and the setter stores through SetProperty under a literal name string.
  /// </summary>
  public bool showTopHead
  {
    get
    {
      return this.topHeadVisible;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.topHeadVisible, value, this.GetRaisePropertyChanged(), "showTopHead");
    }
  }

  public bool showVValSeg
  {
    get
    {
      return this.vValSegVisible;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.vValSegVisible, value, this.GetRaisePropertyChanged(), "showVValSeg");
    }
  }

  public bool showLeftHead
  {
    get
    {
      return this.leftHeadVisible;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.leftHeadVisible, value, this.GetRaisePropertyChanged(), "showLeftHead");
    }
  }

  public bool showBottomHead
  {
    get
    {
      return this.bottomHeadVisible;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.bottomHeadVisible, value, this.GetRaisePropertyChanged(), "showBottomHead");
    }
  }

  public bool showHValSeg
  {
    get
    {
      return this.hValSegVisible;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.hValSegVisible, value, this.GetRaisePropertyChanged(), "showHValSeg");
    }
  }

  public bool showHScroll
  {
    get
    {
      return this.hScrollVisible;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.hScrollVisible, value, this.GetRaisePropertyChanged(), "showHScroll");
    }
  }

  public bool showGrid
  {
    get
    {
      return this.gridVisible;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.gridVisible, value, this.GetRaisePropertyChanged(), "showGrid");
    }
  }

  public bool allowDrag
  {
    get
    {
      return this.dragAllowed;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.dragAllowed, value, this.GetRaisePropertyChanged(), "allowDrag");
    }
  }

  public bool allowScale
  {
    get
    {
      return this.scaleAllowed;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.scaleAllowed, value, this.GetRaisePropertyChanged(), "allowScale");
    }
  }

  public bool allowTruncate
  {
    get
    {
      return this.truncateAllowed;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.truncateAllowed, value, this.GetRaisePropertyChanged(), "allowTruncate");
    }
  }

  public bool showMouseVal
  {
    get
    {
      return this.mouseValVisible;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.mouseValVisible, value, this.GetRaisePropertyChanged(), "showMouseVal");
    }
  }

  public string VersionNotNotice
  {
    get
    {
      return this.versionNotNotice;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      // nameof keeps the notified name in step with the property name, unlike the literal strings
      // used by the properties above.
      PropertyChangedExtensions.SetProperty<string>(this, ref this.versionNotNotice, value, this.GetRaisePropertyChanged(), nameof (VersionNotNotice));
    }
  }

  public bool ManualAssign
  {
    get
    {
      return this.manualAssignFlag;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.manualAssignFlag, value, this.GetRaisePropertyChanged(), nameof (ManualAssign));
    }
  }

  public bool OneCurveMode
  {
    get
    {
      return this.oneCurveFlag;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      // OneCurveMode is raised before ManualAssign changes, so its listeners still read the old
      // ManualAssign value. Turning one-curve mode on always clears manual assignment; turning it
      // off leaves manual assignment as it was.
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.oneCurveFlag, value, this.GetRaisePropertyChanged(), nameof (OneCurveMode));
      // The clearing goes through the ManualAssign property rather than manualAssignFlag, so it
      // raises its own notification.
      if (value)
        this.ManualAssign = false;
    }
  }

  public bool HexMode
  {
    get
    {
      return this.hexModeFlag;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.hexModeFlag, value, this.GetRaisePropertyChanged(), nameof (HexMode));
    }
  }

  public HexType HexModeType
  {
    get
    {
      return this.hexType;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<HexType>(this, ref this.hexType, value, this.GetRaisePropertyChanged(), nameof (HexModeType));
    }
  }

  /// <summary>
  /// No range check is made, so zero or negative widths are stored as given. The same holds for
  /// WinHeight.
  /// </summary>
  public double WinWidth
  {
    get
    {
      return this.winWidth;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<double>(this, ref this.winWidth, value, this.GetRaisePropertyChanged(), nameof (WinWidth));
    }
  }

  public double WinHeight
  {
    get
    {
      return this.winHeight;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<double>(this, ref this.winHeight, value, this.GetRaisePropertyChanged(), nameof (WinHeight));
    }
  }

  public bool IsMaxState
  {
    get
    {
      return this.isMaxState;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.isMaxState, value, this.GetRaisePropertyChanged(), nameof (IsMaxState));
    }
  }

  /// <summary>
  /// Any int is accepted and stored without a check.
  /// </summary>
  public int UT
  {
    get
    {
      return this.ut;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<int>(this, ref this.ut, value, this.GetRaisePropertyChanged(), nameof (UT));
    }
  }

  public bool AutoAdapt
  {
    get
    {
      return this.autoAdaptFlag;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.autoAdaptFlag, value, this.GetRaisePropertyChanged(), nameof (AutoAdapt));
    }
  }

  /// <summary>
  /// App sets this to true at startup when the first argument matches its marker.
  /// </summary>
  public bool IsRealTimeCurve
  {
    get
    {
      return this.isRealTimeCurve;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.isRealTimeCurve, value, this.GetRaisePropertyChanged(), nameof (IsRealTimeCurve));
    }
  }

  /// <summary>
  /// Stored independently of IsRealTimeCurve; the setter does not check whether real-time mode is
  /// on.
  /// </summary>
  public bool Pause
  {
    get
    {
      return this.pause;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    set
    {
      PropertyChangedExtensions.SetProperty<bool>(this, ref this.pause, value, this.GetRaisePropertyChanged(), nameof (Pause));
    }
  }
}
