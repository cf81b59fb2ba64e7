namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.com.microsoft.terraserver {
  using System;
  using System.ComponentModel;

  // Results of the service's asynchronous calls, as their completion delegates (Events.cs) pass
  // them: the call's return value, or the error that ended it.

  public class GetAreaFromPtCompletedEventArgs : AsyncCompletedEventArgs {
    private readonly object[] results;

    internal GetAreaFromPtCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        RaiseExceptionIfNecessary();
        return results[0];
      }
    }
  }

  public class GetPlaceListCompletedEventArgs : AsyncCompletedEventArgs {
    private readonly object[] results;

    internal GetPlaceListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        RaiseExceptionIfNecessary();
        return results[0];
      }
    }
  }

  public class ConvertLonLatPtToUtmPtCompletedEventArgs : AsyncCompletedEventArgs {
    private readonly object[] results;

    internal ConvertLonLatPtToUtmPtCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        RaiseExceptionIfNecessary();
        return results[0];
      }
    }
  }

  public class ConvertLonLatPtToNearestPlaceCompletedEventArgs : AsyncCompletedEventArgs {
    private readonly object[] results;

    internal ConvertLonLatPtToNearestPlaceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        RaiseExceptionIfNecessary();
        return results[0];
      }
    }
  }

  public class ConvertPlaceToLonLatPtCompletedEventArgs : AsyncCompletedEventArgs {
    private readonly object[] results;

    internal ConvertPlaceToLonLatPtCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        RaiseExceptionIfNecessary();
        return results[0];
      }
    }
  }

  public class GetLatLonMetricsCompletedEventArgs : AsyncCompletedEventArgs {
    private readonly object[] results;

    internal GetLatLonMetricsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        RaiseExceptionIfNecessary();
        return results[0];
      }
    }
  }

  public class GetPlaceListInRectCompletedEventArgs : AsyncCompletedEventArgs {
    private readonly object[] results;

    internal GetPlaceListInRectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        RaiseExceptionIfNecessary();
        return results[0];
      }
    }
  }

  public class ConvertUtmPtToLonLatPtCompletedEventArgs : AsyncCompletedEventArgs {
    private readonly object[] results;

    internal ConvertUtmPtToLonLatPtCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        RaiseExceptionIfNecessary();
        return results[0];
      }
    }
  }

  public class GetAreaFromRectCompletedEventArgs : AsyncCompletedEventArgs {
    private readonly object[] results;

    internal GetAreaFromRectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        RaiseExceptionIfNecessary();
        return results[0];
      }
    }
  }

  public class GetAreaFromTileIdCompletedEventArgs : AsyncCompletedEventArgs {
    private readonly object[] results;

    internal GetAreaFromTileIdCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        RaiseExceptionIfNecessary();
        return results[0];
      }
    }
  }

  public class CountPlacesInRectCompletedEventArgs : AsyncCompletedEventArgs {
    private readonly object[] results;

    internal CountPlacesInRectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        RaiseExceptionIfNecessary();
        return results[0];
      }
    }
  }

  public class GetPlaceFactsCompletedEventArgs : AsyncCompletedEventArgs {
    private readonly object[] results;

    internal GetPlaceFactsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        RaiseExceptionIfNecessary();
        return results[0];
      }
    }
  }
}
