using System;
using System.Windows.Forms;

using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI
{
	/// <summary>
	/// Manager for controls that may be shown or hidden, and use anchoring and layout to enable packing without overlap
	/// or gaps.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Use this for layouts using docking, anchoring and Layout events, which handles up to 50 or more controls
	/// and an arbitrary number of possible layouts.
	/// </para>
	/// <para>
	/// Do not trigger Layout events from the code handling the Layout event.
	/// </para>
	/// <para>
	/// Recommended setup for manager:
	/// <code>
	/// private ControlPackManager&lt;Label&gt; labels;
	///
	/// public WhateverControl()
	/// {
	///   labels = new ControlPackManager&lt;Label&gt;(new Label[] { label1, label2, label3, label4 });
	///   labels.PackDirection = ControlPackManager&lt;Label&gt;.Direction.Left;
	/// }
	/// </code>
	/// </para>
	/// </remarks>
	/// <typeparam name="ControlType">Type of controls, for instance Label, Button.</typeparam>
	class ControlPackManager<ControlType>
		where ControlType : Control
	{
		#region Types
		/// <summary>
		/// Horizontal position preference for controls (while always keeping a constant distance in between controls).
		/// </summary>
		public enum Direction
		{
			/// <summary>
			/// Pack controls to the left of parent.
			/// </summary>
			Left,

			/// <summary>
			/// Pack controls to the right of parent.
			/// </summary>
			Right
		}
		#endregion

		#region Private members
		ControlType[] controls, controlsRightToLeft;
		int minimumWidth = 20, margin = 3;
		Direction packDirection;
		int padding = 0;
		#endregion

		#region Public methods
		/// <summary>
		/// Pack controls with default settings, which are equal to accessible settings via properties.
		/// </summary>
		/// <param name="controls">controls to pack</param>
		public ControlPackManager(ControlType[] controls)
		{
			this.controls = controls;
			// Reversed copy built once, used to keep visual order when the parent lays out right
			// to left.
			controlsRightToLeft = new ControlType[controls.Length];
			for (int i = 0; i < controlsRightToLeft.Length; ++i)
				controlsRightToLeft[i] = controls[controls.Length - 1 - i];
		}
		
		/// <summary>
		/// Directio controls are packed towards.
		/// </summary>
		public Direction PackDirection
		{
			get
			{
				return packDirection;
			}
			set
			{
				// Each property setter repacks only when the value actually changes.
				if (packDirection != value)
				{
					packDirection = value;
					PackControls();
				}
			}
		}

		/// <summary>
		/// Distance from parent control edge to the first packed control.
		/// </summary>
		public int Padding
		{
			get
			{
				return padding;
			}
			set
			{
				if (padding != value)
				{
					padding = value;
					PackControls();
				}
			}
		}

		/// <summary>
		/// Minimum allowed width of any packed control.
		/// </summary>
		public int MinimumWidth
		{
			get
			{
				return minimumWidth;
			}
			set
			{
				if (minimumWidth != value)
				{
					minimumWidth = value;
					PackControls();
				}
			}
		}

		/// <summary>
		/// Minimum distance between each control.
		/// </summary>
		public int Margin
		{
			get
			{
				return margin;
			}
			set
			{
				if (margin != value)
				{
					margin = value;
					PackControls();
				}
			}
		}

		/// <summary>
		/// Reapply layout packing params/properties to controls.
		/// </summary>
		public void PackControls()
		{
			// With no controls there is nothing to place, and the indexing below would fail.
			if (controls.Length == 0)
				return;

			//Due to FitControlToContents's textsize guarantee don't limit
			//the call to FitControlToContents, because we don't want to
			//have to track font - if font changes everything must be reset.
			//Should be caught by Control's switch to any new Font.
			ControlUtils.FitControlToContents<ControlType>(controls, minimumWidth);

			//Direction depends on whether hosting parent flips around mirrored controls.
			//On the other hand there is no point in updating the last [] index.
			Direction direction = packDirection;
			ControlType[] lockedOrderControls = controls;
			// Mirrored parents swap the direction and the order, so the packing still looks the
			// same to the user.
			if (IsRightToLeft)
			{
				direction = (direction == Direction.Left) ? Direction.Right : Direction.Left;
				lockedOrderControls = controlsRightToLeft;
			}

			switch (direction)
			{
				case Direction.Left:
					// Left packing seats the first control at the padding and packs the rest after
					// it.
					lockedOrderControls[0].Left = padding;
					ControlUtils.PackControlsLeft(lockedOrderControls, minimumWidth, margin);
					// Anchors are set to match the side packed towards, so resizing the parent
					// keeps the packing.
					SetAnchors(AnchorStyles.Left | AnchorStyles.Top);
					break;

				case Direction.Right:
					// Right packing seats the last control at the padding from the parent's right
					// edge; the parent must be set.
					lockedOrderControls[lockedOrderControls.Length - 1].Left
						= lockedOrderControls[lockedOrderControls.Length - 1].Parent.Width
						- lockedOrderControls[lockedOrderControls.Length - 1].Width - padding;
					ControlUtils.PackControlsRight(lockedOrderControls, minimumWidth, margin);
					SetAnchors(AnchorStyles.Right | AnchorStyles.Top);
					break;
			}
		}
		#endregion

		#region Private methods
		private bool IsRightToLeft
		{
			get
			{
				// Reads the direction from the first control's parent, which must not be null.
				return controls.Length > 0 && (controls[0].Parent.RightToLeft == RightToLeft.Yes);
			}
		}

		private void SetAnchors(AnchorStyles anchor)
		{
			foreach (ControlType control in controls)
				control.Anchor = anchor;
		}
		#endregion
	}
}
