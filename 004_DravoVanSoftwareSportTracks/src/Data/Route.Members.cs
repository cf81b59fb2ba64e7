/*
 * Exposes a route's editable text fields, photo and GPS track, and routes every change through
 * OnPropertyChanged. That method stamps the metadata's Modified time unless the owning logbook is
 * still loading, then raises PropertyChanged. The text setters turn null into an empty string, so
 * those fields are never null. Distance and time come from the GPS track. The static Locations and
 * Categories helpers gather distinct values across many routes by property name.
 */
using System;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.Data
{
	partial class Route : IRoute, IFirePropertyChanged
	{
		#region IItemWithName Members
		public string ReferenceId
		{
			get { return referenceId; }
		}

		public DravoVanSoftware.Common.Data.Fitness.IItemMetadata Metadata
		{
			get { return metadata; }
		}

		public string Name
		{
			get { return name; }
			set
			{
				if(value == null) value = "";
				name = value;
				OnPropertyChanged(PropertyName.Name);
			}
		}

		public string Description
		{
			get { return description; }
			set
			{
				if (value == null) value = "";
				description = value;
				OnPropertyChanged(PropertyName.Description);
			}
		}
		#endregion

		#region IRoute Members
		public string Location
		{
			get { return location; }
			set
			{
				if (value == null) value = "";
				location = value;
				OnPropertyChanged(PropertyName.Location);
			}
		}

		public string Category
		{
			get { return category; }
			set
			{
				if (value == null) value = "";
				category = value;
				OnPropertyChanged(PropertyName.Category);
			}
		}

		public float TotalDistanceMeters
		{
			get
			{
				// Without a GPS track the route reports zero distance; ReadXml also leaves the
				// track null when it has no points.
				if (this.gpsRoute != null)
					return this.gpsRoute.TotalDistanceMeters;
				else return (float)0.0;
			}
		}

		public TimeSpan TotalTime
		{
			get
			{
				// Elapsed seconds from the track, e.g. 5400, become a 1:30:00 TimeSpan.
				if (this.gpsRoute != null)
					return TimeSpan.FromSeconds(this.gpsRoute.TotalElapsedSeconds);
				else
					return TimeSpan.Zero;
			}
		}

		public string Notes
		{
			get { return notes; }
			set
			{
				if (value == null) value = "";
				notes = value;
				OnPropertyChanged(PropertyName.Notes);
			}
		}

		public IWebImage Photo
		{
			get { return photo; }
			set
			{
				// The incoming image is rewrapped as a new CachedImage built from its Url and
				// ReferenceId, rather than keeping the caller's object.
				if (value != null)
					photo = new CachedImage(value.Url, value.ReferenceId);
				else
					photo = null;
				OnPropertyChanged(PropertyName.Photo);
			}
		}

		public IGPSRoute GPSRoute
		{
			get { return gpsRoute; }
			set
			{
				gpsRoute = value;
				OnPropertyChanged(PropertyName.GPSRoute);
			}
		}
		#endregion

		#region INotifyPropertyChanged Members

		private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}

		// Helper class for avoiding using magic strings all over..
		public class PropertyName
		{
			public const string Name = "Name";
			public const string Description = "Description";
			public const string Location = "Location";
			public const string Category = "Category";
			public const string Notes = "Notes";
			public const string Photo = "Photo";
			public const string TotalDistanceMeters = "TotalDistanceMeters";
			public const string GPSRoute = "GPSRoute";
			public const string ExtensionData = "ExtensionData";
		}

		public void OnPropertyChanged(string propertyName)
		{
			// The cast needs the assigned logbook to be a Logbook instance, so Logbook must be set
			// before any setter runs. During a load, changes still raise events but leave Modified
			// untouched.
			if (!((Logbook)logbook).Loading)
				this.metadata.Modified = ItemMetadata.NowTime;
			if (_propertyChanged != null)
				_propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
		#endregion

		public override string ToString()
		{
			return referenceId;
		}
		#region IRouteRepository Members

		public static IList<string> Locations(IEnumerable<IRoute> routes)
		{
			// The property name constant goes to a reflection helper, so it must match the
			// Location property's name exactly.
			return DravoVanSoftware.SportTracks.Util.ReflectionUtils.GetUniqueStringPropertyValues(routes, PropertyName.Location);
		}

		public static IList<string> Categories(IEnumerable<IRoute> routes)
		{
			return DravoVanSoftware.SportTracks.Util.ReflectionUtils.GetUniqueStringPropertyValues(routes, PropertyName.Category);
		}

		#endregion

		#region IRouteRepositoryInternal Members

		// Weird workaround for avoiding generating events too eagerly before logbook load is complete,
		// but waiting until afterwards to fire notes on objects that don't have a reference to logbook
		// to look this flag up themselves
		internal ILogbook Logbook
		{
			// Write-only: the route keeps the logbook to read its Loading flag and, in ReadXml,
			// its custom data field definitions.
			set { logbook = value; }
		}

		#endregion

		#region ICustomDataValueCollection Members

		public object GetCustomDataValue(DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataFieldDefinition fieldDefinition)
		{
			return customDataFieldCollection.GetCustomDataValue(fieldDefinition);
		}

		public void SetCustomDataValue(DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataFieldDefinition fieldDefinition, object value)
		{
			customDataFieldCollection.SetCustomDataValue(this, fieldDefinition, value);
		}
		#endregion
	}
}
