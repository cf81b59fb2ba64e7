/*
 * Groups routes by location or category and summarises each group for display. GroupItems maps the
 * chosen GroupBy to a RouteFieldValueProvider and hands it, with GroupedRoutesItemFactory, to
 * GroupItemsByPartsField, which builds the GroupedRoutes nodes. The provider turns each route into
 * one key in the list modes or into a colon-split path in the hierarchy modes. Each node's text
 * properties report the one non-empty value its routes share, or a bracketed multiple label when
 * they differ. The distance and time properties sum over all contained routes.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Data
{
	/// <summary>
	/// A <see cref="GroupedItem{T}"/> for <see cref="IRoute"/>s
	/// </summary>
	internal class GroupedRoutes : GroupedItem<IRoute>
	{
		public GroupedRoutes(string groupHierarchy, Object groupItem, string groupName, IComparer<IRoute> comparer)
			: base(groupHierarchy, groupItem, groupName, comparer)
		{
		}

		public String Name
		{
			get
			{
				String name = "";
				// Empty names are skipped, not treated as different. Names "", "Loop", "Loop" give
				// "Loop", while "Loop", "Hill" return the multiple label as soon as "Hill" is
				// reached. An empty group gives "".
				foreach (IRoute route in AllContainedItems)
				{
					if (name.Length > 0 && route.Name.Length > 0 && route.Name != name)
					{
						return String.Format("({0})", CommonResources.Text.LabelMultiple);
					}

					if (route.Name.Length > 0)
					{
						name = route.Name;
					}
				}
				return name;
			}
		}

		/// <summary>
		/// Description, Location and Category use the same rule as Name, each on its own field.
		/// </summary>
		public String Description
		{
			get
			{
				String description = "";
				foreach (IRoute route in AllContainedItems)
				{
					if (description.Length > 0 && route.Description.Length > 0 && route.Description != description)
					{
						return String.Format("({0})", CommonResources.Text.LabelMultiple);
					}

					if (route.Description.Length > 0)
					{
						description = route.Description;
					}
				}
				return description;
			}
		}

		public String Location
		{
			get
			{
				String location = "";
				foreach (IRoute route in AllContainedItems)
				{
					if (location.Length > 0 && route.Location.Length > 0 && route.Location != location)
					{
						return String.Format("({0})", CommonResources.Text.LabelMultiple);
					}

					if (route.Location.Length > 0)
					{
						location = route.Location;
					}
				}
				return location;
			}
		}

		public String Category
		{
			get
			{
				String category = "";
				foreach (IRoute route in AllContainedItems)
				{
					if (category.Length > 0 && route.Category.Length > 0 && route.Category != category)
					{
						return String.Format("({0})", CommonResources.Text.LabelMultiple);
					}

					if (route.Category.Length > 0)
					{
						category = route.Category;
					}
				}
				return category;
			}
		}

		public double TotalDistanceMeters
		{
			get
			{
				double distanceMeters = 0;
				foreach (IRoute route in AllContainedItems)
				{
					// An empty group sums to 0 meters.
					distanceMeters += route.TotalDistanceMeters;
				}
				return distanceMeters;
			}
		}

		public TimeSpan TotalTime
		{
			get
			{
				TimeSpan time = TimeSpan.Zero;
				foreach (IRoute route in AllContainedItems)
				{
					// An empty group gives TimeSpan.Zero.
					time += route.TotalTime;
				}
				return time;
			}
		}

		#region Grouping

		public enum GroupBy
		{
			None,
			LocationList,
			LocationHierarchy,
			CategoryList,
			CategoryHierarchy
		}

		public static GroupBy ParseGroupBy(string groupBy)
		{
			try
			{
				// Enum.Parse here is case-sensitive, so "locationlist", an unknown name or null
				// all throw and fall back to None through the catch.
				return (GroupBy)Enum.Parse(typeof(GroupBy), groupBy);
			}
			catch
			{
				return GroupBy.None;
			}
		}

		public static IList<GroupedItem<IRoute>> GroupItems(IEnumerable<IRoute> items, GroupBy groupBy, IComparer<IRoute> comparer)
		{
			switch (groupBy)
			{
				case GroupBy.LocationList:
				case GroupBy.LocationHierarchy:
				case GroupBy.CategoryList:
				case GroupBy.CategoryHierarchy:
					return GroupItemsByPartsField(items, new GroupedRoutesItemFactory(), new RouteFieldValueProvider(groupBy), comparer);

				default:
					// None or any unlisted value returns null rather than an empty list, so
					// callers must handle null when no grouping is chosen.
					return null;
			}
		}

		protected class GroupedRoutesItemFactory : GroupItemFactory<IRoute>
		{
			public GroupedItem<IRoute> CreateGroupedItem(string groupHierarchy, object groupItem, string groupName, IComparer<IRoute> comparer)
			{
				return new GroupedRoutes(groupHierarchy, groupItem, groupName, comparer);
			}
		}

		protected class RouteFieldValueProvider : ItemFieldValueProvider<IRoute>
		{
			private GroupBy groupBy;

			public RouteFieldValueProvider(GroupBy groupBy)
			{
				this.groupBy = groupBy;
			}

			public object[] GetValue(IRoute item)
			{
				switch (groupBy)
				{
					case GroupBy.LocationList:
						// List mode yields exactly one key per route: the trimmed location passed
						// through Location.LocationText.
						return new object[] { DravoVanSoftware.SportTracks.Data.Location.LocationText(item.Location.Trim()) };

					case GroupBy.LocationHierarchy:
						// Trim applies only to the ends of the whole string before splitting. " A
						// : B" becomes "A : B" and splits into "A " and " B", while "Europe:Alps"
						// gives the two levels Europe and Alps.
						return item.Location.Trim().Split(new char[] { ':' });

					case GroupBy.CategoryList:
						return new object[] { item.Category.Trim() };

					case GroupBy.CategoryHierarchy:
						return item.Category.Trim().Split(new char[] { ':' });

					default:
						// GroupItems never builds a provider for None, but if one were used, every
						// route would get a single empty key.
						return new object[] { "" };
				}
			}
		}

		#endregion
	}
}
