using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// A map shown in a Windows Forms control: a center and zoom level, the projection that turns
	/// them into pixels, and the overlays drawn over the map.
	/// </summary>
	public interface IMapControl
	{
		/// <summary>
		/// The control to place on a form.
		/// </summary>
		Control Control { get; }
		IMapProjection MapProjection { get; }
		IGPSLocation Center { get; set; }
		double Zoom { get; set; }
		double MaximumZoom { get; }
		/// <summary>
		/// The area the control shows.
		/// </summary>
		IGPSBounds MapBounds { get; }
		/// <summary>
		/// Whether dragging with the mouse pans the map.
		/// </summary>
		bool CanMouseDrag { get; set; }
		string HelpText { get; set; }
		/// <summary>
		/// The number of map images still loading.
		/// </summary>
		double DownloadStatus { get; }

		/// <summary>
		/// Sets center and zoom at once, with a single repaint.
		/// </summary>
		void SetLocation(IGPSLocation center, double zoom);
		/// <summary>
		/// The closest zoom level at which the bounds fit in the control.
		/// </summary>
		double ComputeZoomToFit(IGPSBounds bounds);
		/// <summary>
		/// Moves the map content by the pixel offset (the center moves the opposite way).
		/// </summary>
		void PanBy(Point offset);
		void ZoomIn();
		void ZoomOut();
		/// <summary>
		/// Reloads the map images of the current view.
		/// </summary>
		void RefreshMap();

		void AddOverlay(IMapOverlay overlay);
		void AddOverlays(ICollection<IMapOverlay> overlays);
		void RemoveOverlay(IMapOverlay overlay);
		void RemoveOverlays(ICollection<IMapOverlay> overlays);
		void ClearOverlays();

		event MouseEventHandler MouseDown;
		event MouseEventHandler MouseUp;
		event MouseEventHandler MouseMove;
		event EventHandler MouseEnter;
		event EventHandler MouseLeave;
		event KeyEventHandler KeyDown;
		event KeyEventHandler KeyUp;
		/// <summary>
		/// Raised when Center or Zoom changes.
		/// </summary>
		event EventHandler CenterMove;
		event EventHandler DownloadStatusChanged;
	}
}
