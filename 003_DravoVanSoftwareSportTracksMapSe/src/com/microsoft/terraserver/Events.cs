namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.com.microsoft.terraserver {
  using System.Web.Services;
  using System.Web.Services.Protocols;
  using System.Xml.Serialization;
  
  
  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
  public delegate void GetAreaFromPtCompletedEventHandler(object sender, GetAreaFromPtCompletedEventArgs e);

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
  public delegate void GetPlaceListCompletedEventHandler(object sender, GetPlaceListCompletedEventArgs e);

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
  public delegate void ConvertLonLatPtToUtmPtCompletedEventHandler(object sender, ConvertLonLatPtToUtmPtCompletedEventArgs e);

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
  public delegate void ConvertLonLatPtToNearestPlaceCompletedEventHandler(object sender, ConvertLonLatPtToNearestPlaceCompletedEventArgs e);

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
  public delegate void ConvertPlaceToLonLatPtCompletedEventHandler(object sender, ConvertPlaceToLonLatPtCompletedEventArgs e);

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
  public delegate void GetLatLonMetricsCompletedEventHandler(object sender, GetLatLonMetricsCompletedEventArgs e);

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
  public delegate void GetPlaceListInRectCompletedEventHandler(object sender, GetPlaceListInRectCompletedEventArgs e);

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
  public delegate void ConvertUtmPtToLonLatPtCompletedEventHandler(object sender, ConvertUtmPtToLonLatPtCompletedEventArgs e);

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
  public delegate void GetAreaFromRectCompletedEventHandler(object sender, GetAreaFromRectCompletedEventArgs e);

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
  public delegate void GetAreaFromTileIdCompletedEventHandler(object sender, GetAreaFromTileIdCompletedEventArgs e);

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
  public delegate void CountPlacesInRectCompletedEventHandler(object sender, CountPlacesInRectCompletedEventArgs e);

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
  public delegate void GetPlaceFactsCompletedEventHandler(object sender, GetPlaceFactsCompletedEventArgs e);
}
