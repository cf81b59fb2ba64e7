/*
 * Event argument types for the service's asynchronous calls. One shared base keeps the call's
 * result array, and one subclass per operation lets each completion handler receive its own type.
 * The completion state (error, cancellation, user state) lives in AsyncCompletedEventArgs, and
 * Result checks that state before handing back the value.
 */
namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.com.microsoft.terraserver {
  using System;
  using System.ComponentModel;

  // Results of the service's asynchronous calls, as their completion delegates (Events.cs) pass
  // them: the call's return value, or the error that ended it.

  public abstract class CompletedEventArgs : AsyncCompletedEventArgs {
    /// <summary>
    /// The call's output values, with the return value at index 0; the array reference is stored as
    /// given.
    /// </summary>
    private readonly object[] results;

    /// <summary>
    /// Internal, as in every subclass, so only this assembly creates these objects.
    /// </summary>
    internal CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState) {
      this.results = results;
    }

    /// <summary>The call's return value; throws the call's error, if any.</summary>
    public object Result {
      get {
        // Throws InvalidOperationException when the call was cancelled and
        // TargetInvocationException wrapping Error when it failed, so results[0] is reached only
        // after a successful call.
        RaiseExceptionIfNecessary();
        // Returned as object, so the caller casts it to the operation's return type; an empty
        // array here would throw IndexOutOfRangeException.
        return results[0];
      }
    }
  }

  /// <summary>
  /// The twelve subclasses below add no members; each only forwards its arguments to the base, and
  /// they differ solely by type.
  /// </summary>
  public class GetAreaFromPtCompletedEventArgs : CompletedEventArgs {
    internal GetAreaFromPtCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(results, exception, cancelled, userState) {
    }
  }

  public class GetPlaceListCompletedEventArgs : CompletedEventArgs {
    internal GetPlaceListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(results, exception, cancelled, userState) {
    }
  }

  public class ConvertLonLatPtToUtmPtCompletedEventArgs : CompletedEventArgs {
    internal ConvertLonLatPtToUtmPtCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(results, exception, cancelled, userState) {
    }
  }

  public class ConvertLonLatPtToNearestPlaceCompletedEventArgs : CompletedEventArgs {
    internal ConvertLonLatPtToNearestPlaceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(results, exception, cancelled, userState) {
    }
  }

  public class ConvertPlaceToLonLatPtCompletedEventArgs : CompletedEventArgs {
    internal ConvertPlaceToLonLatPtCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(results, exception, cancelled, userState) {
    }
  }

  public class GetLatLonMetricsCompletedEventArgs : CompletedEventArgs {
    internal GetLatLonMetricsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(results, exception, cancelled, userState) {
    }
  }

  public class GetPlaceListInRectCompletedEventArgs : CompletedEventArgs {
    internal GetPlaceListInRectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(results, exception, cancelled, userState) {
    }
  }

  public class ConvertUtmPtToLonLatPtCompletedEventArgs : CompletedEventArgs {
    internal ConvertUtmPtToLonLatPtCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(results, exception, cancelled, userState) {
    }
  }

  public class GetAreaFromRectCompletedEventArgs : CompletedEventArgs {
    internal GetAreaFromRectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(results, exception, cancelled, userState) {
    }
  }

  public class GetAreaFromTileIdCompletedEventArgs : CompletedEventArgs {
    internal GetAreaFromTileIdCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(results, exception, cancelled, userState) {
    }
  }

  public class CountPlacesInRectCompletedEventArgs : CompletedEventArgs {
    internal CountPlacesInRectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(results, exception, cancelled, userState) {
    }
  }

  public class GetPlaceFactsCompletedEventArgs : CompletedEventArgs {
    internal GetPlaceFactsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
      : base(results, exception, cancelled, userState) {
    }
  }
}
