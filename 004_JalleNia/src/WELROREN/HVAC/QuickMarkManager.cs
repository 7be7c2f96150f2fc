/*
 * Finds the pipes, ducts, cable trays, grids and walls that a picked two-point line crosses, in
 * the host model and in linked models, and works out where dimension marks should go. For section
 * views it instead turns given elements into SectionDimData points. Crossing tests project the
 * picked points and element curves onto a work plane through GetProject. Width-aware marks shift
 * each centreline by half the element's size along the direction from a base point to that line.
 * The grouping and marking methods read neighbours in list order, so their output depends on how
 * the caller ordered the list; Sort orders it by distance to a point.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
namespace WELROREN.HVAC
{
	public class QuickMarkManager
	{
		/// <summary>
		/// Returns true as soon as one item is a pipe, duct or cable tray, and false otherwise. A
		/// null or empty list gives false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckDimension(IList<FilterType> elements)
		{
			if (elements == null)
			{
				return false;
			}
			bool result = false;
			foreach (FilterType element in elements)
			{
				if (element.Type == OperatorType.Pipe || element.Type == OperatorType.Duct || element.Type == OperatorType.CableTray)
				{
					result = true;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the group with the most items. The comparison is strict, so on a tie the
		/// earliest group wins: sizes [2, 3, 3] return the second group. With no groups, or only
		/// empty ones, the new empty list comes back rather than null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<SectionDimData> GetMaxGroup(List<List<SectionDimData>> groups)
		{
			int num = 0;
			List<SectionDimData> result = new List<SectionDimData>();
			foreach (List<SectionDimData> group in groups)
			{
				if (num < group.Count)
				{
					num = group.Count;
					result = group;
				}
			}
			return result;
		}
		/// <summary>
		/// Same rule as the SectionDimData overload: the first largest group wins, and an empty
		/// list comes back when no group has items.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IList<FilterType> GetMaxGroup(IList<IList<FilterType>> groups)
		{
			int num = 0;
			IList<FilterType> result = new List<FilterType>();
			foreach (IList<FilterType> group in groups)
			{
				if (num < group.Count)
				{
					num = group.Count;
					result = group;
				}
			}
			return result;
		}
		/// <summary>
		/// locateType only matters when the list holds at least one grid and at least one wall;
		/// otherwise GetMarkInfoNormal runs. Either path can return null, for example for fewer
		/// than two elements.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IList<IList<BaseMark>> GetMarkInfo(IList<FilterType> elements, XYZ basePoint, int locateType)
		{
			IList<IList<BaseMark>> result = new List<IList<BaseMark>>();
			if (ExistGridAndWall(elements))
			{
				result = GetMarkInfoWallAndGrid(elements, basePoint, locateType);
			}
			else
			{
				result = GetMarkInfoNormal(elements, basePoint);
			}
			return result;
		}
		/// <summary>
		/// locateType 0 keeps both walls and grids, and a wall or grid next to either one ends a
		/// run. 1 drops every wall and 2 drops every grid before the normal walk. Any other value
		/// leaves the result null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IList<IList<BaseMark>> GetMarkInfoWallAndGrid(IList<FilterType> elements, XYZ basePoint, int locateType)
		{
			IList<IList<BaseMark>> result = null;
			switch (locateType)
			{
			case 0:
				result = GetMarkInfoByLocateType0(elements, basePoint);
				break;
			case 1:
				result = GetMarkInfoByLocateType1(elements, basePoint);
				break;
			case 2:
				result = GetMarkInfoByLocateType2(elements, basePoint);
				break;
			}
			return result;
		}
		/// <summary>
		/// Cuts an ordered list of section items into runs bounded by boundary items (Wall, Floor,
		/// Grid, Level); every other type is content. A run opens at the last boundary before its
		/// content and closes at the first boundary after it, so one boundary can end a run and
		/// start the next. Example: [Wall, Wall, Pipe, Duct, Grid, Pipe] gives [[second Wall, Pipe,
		/// Duct, Grid], [Grid, Pipe]]. A list with no boundaries comes back as one run. Null or
		/// fewer than two items give an empty list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<List<SectionDimData>> NearPriority(List<SectionDimData> elements)
		{
			List<List<SectionDimData>> list = new List<List<SectionDimData>>();
			List<SectionDimData> list2 = new List<SectionDimData>();
			if (elements == null || elements.Count < 2)
			{
				return list;
			}
			for (int i = 0; i < elements.Count - 1; i++)
			{
				SectionDimData sectionDimData = elements[i];
				SectionDimData sectionDimData2 = elements[i + 1];
				// A boundary only starts a run when content follows it. Two boundaries in a row
				// add nothing, which drops the earlier one of the pair.
				if (sectionDimData.Type == OperatorType.Wall || sectionDimData.Type == OperatorType.Floor || sectionDimData.Type == OperatorType.Grid || sectionDimData.Type == OperatorType.Level)
				{
					if (list2.Count > 0)
					{
						list2.Add(sectionDimData);
						list.Add(list2);
						list2 = new List<SectionDimData>();
					}
					if (sectionDimData2.Type != OperatorType.Wall && sectionDimData2.Type != OperatorType.Floor && sectionDimData2.Type != OperatorType.Grid && sectionDimData2.Type != OperatorType.Level)
					{
						list2.Add(sectionDimData);
						// The loop stops one short of the end, so the final item is only added on
						// the last pair, here or in the check below.
						if (i == elements.Count - 2)
						{
							list2.Add(sectionDimData2);
						}
					}
					continue;
				}
				// A content item always joins the open run. A boundary that follows it is added as
				// the closing edge, and the run is stored.
				list2.Add(sectionDimData);
				if (sectionDimData2.Type == OperatorType.Wall || sectionDimData2.Type == OperatorType.Floor || sectionDimData2.Type == OperatorType.Grid || sectionDimData2.Type == OperatorType.Level)
				{
					list2.Add(sectionDimData2);
					list.Add(list2);
					list2 = new List<SectionDimData>();
				}
				if (i == elements.Count - 2 && sectionDimData2.Type != OperatorType.Wall && sectionDimData2.Type != OperatorType.Floor && sectionDimData2.Type != OperatorType.Grid && sectionDimData2.Type != OperatorType.Level)
				{
					list2.Add(sectionDimData2);
				}
			}
			// Stores the trailing run, which has no closing boundary when the list ends with
			// content.
			if (list2.Count > 0)
			{
				list.Add(list2);
			}
			return list;
		}
		/// <summary>
		/// Walks adjacent pairs and collects runs of BaseMarks for mode 0. It works like
		/// GetMarkInfoNormal, except that a wall followed by a grid, or a grid followed by a wall,
		/// adds nothing and only ends the run. Runs therefore span pipes, ducts and cable trays
		/// plus the wall face or grid line next to them. Fewer than two items give null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IList<IList<BaseMark>> GetMarkInfoByLocateType0(IList<FilterType> elements, XYZ basePoint)
		{
			if (elements == null || elements.Count < 2)
			{
				return null;
			}
			IList<IList<BaseMark>> list = new List<IList<BaseMark>>();
			List<BaseMark> list2 = new List<BaseMark>();
			// Remembers the grid that was last added as a neighbour, so that when it becomes the
			// current item its line is not added a second time.
			FilterType filterType = null;
			for (int i = 0; i < elements.Count - 1; i++)
			{
				FilterType filterType2 = elements[i];
				FilterType filterType3 = elements[i + 1];
				// A wall always ends the open run. It opens a new run only when content follows,
				// starting from its face away from basePoint.
				if (filterType2.Type == OperatorType.Wall)
				{
					if (list2.Count > 0)
					{
						list.Add(list2);
						list2 = new List<BaseMark>();
					}
					if (filterType3.Type != OperatorType.Grid && filterType3.Type != OperatorType.Wall)
					{
						list2.Add(GetSingleBaseMark(filterType2, basePoint, sameVector: true));
						if (i == elements.Count - 2)
						{
							list2.AddRange(GetBaseMark(filterType3, basePoint));
						}
					}
				}
				else if (filterType2.Type == OperatorType.Grid)
				{
					// A grid next to another grid or a wall only closes the run; its own line is
					// not kept.
					if (filterType3.Type == OperatorType.Wall || filterType3.Type == OperatorType.Grid)
					{
						if (list2.Count > 0)
						{
							list.Add(list2);
							list2 = new List<BaseMark>();
						}
					}
					else
					{
						if (filterType != filterType2)
						{
							list2.AddRange(GetBaseMark(filterType2, basePoint));
							filterType = filterType2;
						}
						if (i == elements.Count - 2)
						{
							list2.AddRange(GetBaseMark(filterType3, basePoint));
						}
					}
				}
				else
				{
					// Content item: its own marks come first (a pipe's centreline, or a duct's or
					// tray's two faces). Then the neighbour's edge is added when the neighbour is
					// a wall (its face toward basePoint) or a grid.
					list2.AddRange(GetBaseMark(filterType2, basePoint));
					switch (filterType3.Type)
					{
					case OperatorType.Wall:
						list2.Add(GetSingleBaseMark(filterType3, basePoint));
						break;
					case OperatorType.Grid:
						list2.AddRange(GetBaseMark(filterType3, basePoint));
						filterType = filterType3;
						break;
					}
					// On the last pair with content on both sides, the final item is never visited
					// as the current item, so its marks are added here.
					if (i == elements.Count - 2 && filterType3.Type != OperatorType.Wall && filterType3.Type != OperatorType.Grid)
					{
						list2.AddRange(GetBaseMark(filterType3, basePoint));
					}
				}
			}
			if (list2.Count > 0)
			{
				list.Add(list2);
			}
			return list;
		}
		/// <summary>
		/// Builds dimension segments as MarkParameter pairs instead of runs; each Collection holds
		/// the two BaseMarks one dimension measures between. A wall followed by content measures
		/// from its far face to the neighbour's face toward basePoint, or to a pipe's centreline. A
		/// duct or cable tray gives two segments: its own width, then the gap to the neighbour. A
		/// pipe or grid measures from its centreline to the neighbour. Wall-to-wall, wall-to-grid
		/// and grid-to-wall pairs add nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IList<MarkParameter> GetMarkInfoByLocateType11(IList<FilterType> elements, XYZ basePoint)
		{
			if (elements == null || elements.Count < 2)
			{
				return null;
			}
			IList<MarkParameter> list = new List<MarkParameter>();
			for (int i = 0; i < elements.Count - 1; i++)
			{
				FilterType filterType = elements[i];
				FilterType filterType2 = elements[i + 1];
				if (filterType.Type == OperatorType.Wall && filterType2.Type != OperatorType.Wall)
				{
					if (filterType2.Type == OperatorType.Grid)
					{
						continue;
					}
					MarkParameter markParameter = new MarkParameter();
					markParameter.Collection.Add(GetSingleBaseMark(filterType, basePoint, sameVector: true));
					markParameter.Collection.Add(GetSingleBaseMark(filterType2, basePoint));
					list.Add(markParameter);
				}
				else if (filterType.Type == OperatorType.Duct || filterType.Type == OperatorType.CableTray)
				{
					MarkParameter markParameter2 = new MarkParameter();
					markParameter2.Collection.Add(GetSingleBaseMark(filterType, basePoint, sameVector: false));
					BaseMark singleBaseMark = GetSingleBaseMark(filterType, basePoint, sameVector: true);
					markParameter2.Collection.Add(singleBaseMark);
					list.Add(markParameter2);
					markParameter2 = new MarkParameter();
					markParameter2.Collection.Add(singleBaseMark);
					markParameter2.Collection.Add(GetSingleBaseMark(filterType2, basePoint, sameVector: false));
					list.Add(markParameter2);
				}
				else if (filterType.Type == OperatorType.Pipe || filterType.Type == OperatorType.Grid)
				{
					if (filterType.Type == OperatorType.Grid && filterType2.Type == OperatorType.Wall)
					{
						continue;
					}
					MarkParameter markParameter3 = new MarkParameter();
					markParameter3.Collection.Add(GetSingleBaseMark(filterType, basePoint, sameVector: false));
					markParameter3.Collection.Add(GetSingleBaseMark(filterType2, basePoint, sameVector: false));
					list.Add(markParameter3);
				}
				// A duct or tray's own width is only added when it is the current item. When the
				// final item is a duct or tray, this adds its width segment.
				if (i == elements.Count - 2 && (filterType2.Type == OperatorType.Duct || filterType2.Type == OperatorType.CableTray))
				{
					MarkParameter markParameter4 = new MarkParameter();
					markParameter4.Collection.Add(GetSingleBaseMark(filterType2, basePoint, sameVector: false));
					markParameter4.Collection.Add(GetSingleBaseMark(filterType2, basePoint, sameVector: true));
					list.Add(markParameter4);
				}
			}
			return list;
		}
		/// <summary>
		/// Mode 1: walls are filtered out of a copy and the rest goes through GetMarkInfoNormal. A
		/// list left with fewer than two items yields null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IList<IList<BaseMark>> GetMarkInfoByLocateType1(IList<FilterType> elements, XYZ basePoint)
		{
			if (elements == null || elements.Count < 2)
			{
				return null;
			}
			IList<FilterType> elements2 = Delete(elements, OperatorType.Wall);
			return GetMarkInfoNormal(elements2, basePoint);
		}
		/// <summary>
		/// Mode 2, the mirror of mode 1: grids are filtered out instead of walls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IList<IList<BaseMark>> GetMarkInfoByLocateType2(IList<FilterType> elements, XYZ basePoint)
		{
			if (elements == null || elements.Count < 2)
			{
				return null;
			}
			IList<FilterType> elements2 = Delete(elements, OperatorType.Grid);
			return GetMarkInfoNormal(elements2, basePoint);
		}
		/// <summary>
		/// Removes, in place, every wall that sits next to a grid in list order, scanning across
		/// runs of consecutive walls on both sides. RemoveGridsNextToWalls below does the same with walls and
		/// grids swapped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveWallsNextToGrids(IList<FilterType> elements)
		{
			if (elements == null)
			{
				return;
			}
			// Candidates are gathered from a snapshot, so indices stay fixed. The caller's list
			// changes only in the final loop, where each collected wall is removed by reference.
			FilterType[] array = elements.ToArray();
			IList<FilterType> list = new List<FilterType>();
			IDictionary<int, FilterType> dictionary = new Dictionary<int, FilterType>();
			// Example: [Grid, Wall, Wall, Pipe, Wall, Grid]. The grid at 0 collects walls 1 and 2
			// going forward, and the grid at 5 collects wall 4 going back, leaving [Grid, Pipe,
			// Grid]. A scan stops at the first non-wall, so a wall separated from a grid by a pipe
			// stays.
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].Type == OperatorType.Grid)
				{
					dictionary.Add(i, array[i]);
				}
			}
			foreach (int key in dictionary.Keys)
			{
				// A grid at index 0 has nothing before it, so only the forward scan runs.
				if (key > 0)
				{
					for (int j = key + 1; j < array.Length && array[j].Type == OperatorType.Wall; j++)
					{
						if (!list.Contains(array[j]))
						{
							list.Add(array[j]);
						}
					}
					for (int num = key - 1; num >= 0 && array[num].Type == OperatorType.Wall; num--)
					{
						if (!list.Contains(array[num]))
						{
							list.Add(array[num]);
						}
					}
				}
				else
				{
					for (int k = key + 1; k < array.Length && array[k].Type == OperatorType.Wall; k++)
					{
						if (!list.Contains(array[k]))
						{
							list.Add(array[k]);
						}
					}
				}
			}
			foreach (FilterType item in list)
			{
				elements.Remove(item);
			}
		}
		/// <summary>
		/// Example: [Wall, Grid, Grid, Pipe]. The wall at index 0 scans forward and collects both
		/// grids, leaving [Wall, Pipe]. The caller's list is changed in place.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveGridsNextToWalls(IList<FilterType> elements)
		{
			if (elements == null)
			{
				return;
			}
			FilterType[] array = elements.ToArray();
			IList<FilterType> list = new List<FilterType>();
			IDictionary<int, FilterType> dictionary = new Dictionary<int, FilterType>();
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].Type == OperatorType.Wall)
				{
					dictionary.Add(i, array[i]);
				}
			}
			foreach (int key in dictionary.Keys)
			{
				if (key > 0)
				{
					for (int j = key + 1; j < array.Length && array[j].Type == OperatorType.Grid; j++)
					{
						if (!list.Contains(array[j]))
						{
							list.Add(array[j]);
						}
					}
					for (int num = key - 1; num >= 0 && array[num].Type == OperatorType.Grid; num--)
					{
						if (!list.Contains(array[num]))
						{
							list.Add(array[num]);
						}
					}
				}
				else
				{
					for (int k = key + 1; k < array.Length && array[k].Type == OperatorType.Grid; k++)
					{
						if (!list.Contains(array[k]))
						{
							list.Add(array[k]);
						}
					}
				}
			}
			foreach (FilterType item in list)
			{
				elements.Remove(item);
			}
		}
		/// <summary>
		/// Returns a new list without items of the given type and leaves the input untouched. A
		/// null input comes back as null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IList<FilterType> Delete(IList<FilterType> elements, OperatorType type)
		{
			if (elements == null)
			{
				return elements;
			}
			IList<FilterType> list = new List<FilterType>();
			foreach (FilterType element in elements)
			{
				if (element.Type != type)
				{
					list.Add(element);
				}
			}
			return list;
		}
		/// <summary>
		/// Turns an ordered list into runs of BaseMarks. A run is cut at every wall and at every
		/// pair of consecutive grids. Example: [Pipe, Wall, Duct] gives [[pipe centreline, wall
		/// face toward basePoint], [wall face away from basePoint, duct near face, duct far face]].
		/// Null or fewer than two items give null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IList<IList<BaseMark>> GetMarkInfoNormal(IList<FilterType> elements, XYZ basePoint)
		{
			if (elements == null || elements.Count < 2)
			{
				return null;
			}
			IList<IList<BaseMark>> list = new List<IList<BaseMark>>();
			List<BaseMark> list2 = new List<BaseMark>();
			FilterType filterType = null;
			for (int i = 0; i < elements.Count - 1; i++)
			{
				FilterType filterType2 = elements[i];
				FilterType filterType3 = elements[i + 1];
				// Walls: the stored run ends here. Unless another wall follows, a new run opens at
				// this wall's face away from basePoint, so in a row of walls only the last one
				// opens a run.
				if (filterType2.Type == OperatorType.Wall)
				{
					if (list2.Count > 0)
					{
						list.Add(list2);
						list2 = new List<BaseMark>();
					}
					if (filterType3.Type != filterType2.Type)
					{
						list2.Add(GetSingleBaseMark(filterType2, basePoint, sameVector: true));
						// The final item is never visited as the current item, so on the last pair
						// its marks are added here.
						if (i == elements.Count - 2)
						{
							list2.AddRange(GetBaseMark(filterType3, basePoint));
						}
					}
				}
				else if (filterType2.Type == OperatorType.Grid)
				{
					// Two grids in a row end the run, and neither line is kept.
					if (filterType2.Type == filterType3.Type)
					{
						if (list2.Count > 0)
						{
							list.Add(list2);
							list2 = new List<BaseMark>();
						}
					}
					else if (filterType != filterType2)
					{
						// Skips the grid when the previous content item already added it as its
						// neighbour.
						list2.AddRange(GetBaseMark(filterType2, basePoint));
						filterType = filterType2;
					}
					// On the last pair a final wall gets both faces from GetBaseMark here, unlike
					// the single face a wall gets as a neighbour of content.
					if (i == elements.Count - 2 && filterType3.Type != OperatorType.Grid)
					{
						list2.AddRange(GetBaseMark(filterType3, basePoint));
					}
				}
				else
				{
					// Content: its own marks, then the neighbour's edge if the neighbour is a wall
					// or a grid.
					list2.AddRange(GetBaseMark(filterType2, basePoint));
					switch (filterType3.Type)
					{
					case OperatorType.Wall:
						// A following wall adds only its face toward basePoint. Its other face
						// starts the next run once the wall becomes the current item.
						list2.Add(GetSingleBaseMark(filterType3, basePoint));
						break;
					case OperatorType.Grid:
						list2.AddRange(GetBaseMark(filterType3, basePoint));
						// Records the grid so the next iteration, where it is the current item,
						// does not add it again.
						filterType = filterType3;
						break;
					}
					// If the final item is content, its marks are added now, because the loop
					// never makes it the current item.
					if (i == elements.Count - 2 && filterType3.Type != OperatorType.Wall && filterType3.Type != OperatorType.Grid)
					{
						list2.AddRange(GetBaseMark(filterType3, basePoint));
					}
				}
			}
			if (list2.Count > 0)
			{
				list.Add(list2);
			}
			return list;
		}
		/// <summary>
		/// Same pairwise MarkParameter scheme as GetMarkInfoByLocateType11, but without its grid
		/// exceptions: wall-then-grid and grid-then-wall both produce a segment. Pairs whose first
		/// item is a wall followed by a wall, or has any type outside the handled ones, add
		/// nothing. The final duct or tray width segment is still added. Fewer than two items give
		/// null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IList<MarkParameter> GetMarkInfoNormal1(IList<FilterType> elements, XYZ basePoint)
		{
			if (elements == null || elements.Count < 2)
			{
				return null;
			}
			IList<MarkParameter> list = new List<MarkParameter>();
			for (int i = 0; i < elements.Count - 1; i++)
			{
				FilterType filterType = elements[i];
				FilterType filterType2 = elements[i + 1];
				if (filterType.Type == OperatorType.Wall && filterType2.Type != OperatorType.Wall)
				{
					MarkParameter markParameter = new MarkParameter();
					markParameter.Collection.Add(GetSingleBaseMark(filterType, basePoint, sameVector: true));
					markParameter.Collection.Add(GetSingleBaseMark(filterType2, basePoint));
					list.Add(markParameter);
				}
				else if (filterType.Type == OperatorType.Duct || filterType.Type == OperatorType.CableTray)
				{
					MarkParameter markParameter2 = new MarkParameter();
					markParameter2.Collection.Add(GetSingleBaseMark(filterType, basePoint, sameVector: false));
					// The face away from basePoint is built once and placed in both segments. The
					// width segment and the gap that follows therefore share one BaseMark object.
					BaseMark singleBaseMark = GetSingleBaseMark(filterType, basePoint, sameVector: true);
					markParameter2.Collection.Add(singleBaseMark);
					list.Add(markParameter2);
					markParameter2 = new MarkParameter();
					markParameter2.Collection.Add(singleBaseMark);
					markParameter2.Collection.Add(GetSingleBaseMark(filterType2, basePoint, sameVector: false));
					list.Add(markParameter2);
				}
				else if (filterType.Type == OperatorType.Pipe || filterType.Type == OperatorType.Grid)
				{
					MarkParameter markParameter3 = new MarkParameter();
					markParameter3.Collection.Add(GetSingleBaseMark(filterType, basePoint, sameVector: false));
					markParameter3.Collection.Add(GetSingleBaseMark(filterType2, basePoint, sameVector: false));
					list.Add(markParameter3);
				}
				if (i == elements.Count - 2 && (filterType2.Type == OperatorType.Duct || filterType2.Type == OperatorType.CableTray))
				{
					MarkParameter markParameter4 = new MarkParameter();
					markParameter4.Collection.Add(GetSingleBaseMark(filterType2, basePoint, sameVector: false));
					markParameter4.Collection.Add(GetSingleBaseMark(filterType2, basePoint, sameVector: true));
					list.Add(markParameter4);
				}
			}
			return list;
		}
		/// <summary>
		/// Returns the reference lines of one element relative to basePoint. Pipes and grids give
		/// their centreline. Ducts, cable trays and walls give two lines, each shifted half the
		/// element's size off the centreline: first the face toward basePoint, then the one away.
		/// Other types give an empty list, and a null item gives null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IList<BaseMark> GetBaseMark(FilterType item, XYZ basePoint)
		{
			if (item == null)
			{
				return null;
			}
			// dir is the unit vector from basePoint to its foot on the unbounded line. Example: a
			// wall along Y at x = 2, width 0.5, with basePoint at the origin. dir is (1,0,0), and
			// the marks land at x = 1.75 and then x = 2.25, each with a line parallel to the
			// centreline.
			double num = 0.0;
			JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line = item.Line;
			line.MakeUnBound();
			XYZ pPoint = line.GetProject(basePoint);
			XYZ xYZ = pPoint.Subtract(basePoint).Normalize();
			IList<BaseMark> list = new List<BaseMark>();
			switch (item.Type)
			{
			case OperatorType.Grid:
			case OperatorType.Pipe:
			{
				BaseMark baseMark3 = new BaseMark();
				baseMark3.PPoint = pPoint;
				baseMark3.Line = line;
				baseMark3.element = item.Element;
				baseMark3.IsLinkedElement = item.IsLinkedElement;
				list.Add(baseMark3);
				break;
			}
			case OperatorType.Duct:
			{
				Duct duct = item.Element as Duct;
				// Duct size comes from RevitToolsHelp.getDiameterOrWitdh; trays and walls read
				// their Width property.
				num = RevitToolsHelp.getDiameterOrWitdh(duct);
				BaseMark baseMark3 = new BaseMark();
				baseMark3.PPoint = pPoint + num / 2.0 * -xYZ;
				baseMark3.Line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint + num / 2.0 * -xYZ, line.EndPoint + num / 2.0 * -xYZ);
				baseMark3.element = item.Element;
				baseMark3.IsLinkedElement = item.IsLinkedElement;
				list.Add(baseMark3);
				baseMark3 = new BaseMark();
				baseMark3.PPoint = pPoint + num / 2.0 * xYZ;
				baseMark3.Line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint + num / 2.0 * xYZ, line.EndPoint + num / 2.0 * xYZ);
				baseMark3.element = item.Element;
				baseMark3.IsLinkedElement = item.IsLinkedElement;
				list.Add(baseMark3);
				break;
			}
			case OperatorType.CableTray:
			{
				CableTray cableTray = item.Element as CableTray;
				num = cableTray.Width;
				BaseMark baseMark3 = new BaseMark();
				baseMark3.PPoint = pPoint + num / 2.0 * -xYZ;
				baseMark3.Line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint + num / 2.0 * -xYZ, line.EndPoint + num / 2.0 * -xYZ);
				baseMark3.element = item.Element;
				baseMark3.IsLinkedElement = item.IsLinkedElement;
				list.Add(baseMark3);
				baseMark3 = new BaseMark();
				baseMark3.PPoint = pPoint + num / 2.0 * xYZ;
				baseMark3.Line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint + num / 2.0 * xYZ, line.EndPoint + num / 2.0 * xYZ);
				baseMark3.element = item.Element;
				baseMark3.IsLinkedElement = item.IsLinkedElement;
				list.Add(baseMark3);
				break;
			}
			case OperatorType.Wall:
			{
				Wall wall = item.Element as Wall;
				num = wall.Width;
				BaseMark baseMark3 = new BaseMark();
				baseMark3.PPoint = pPoint + num / 2.0 * -xYZ;
				baseMark3.Line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint + num / 2.0 * -xYZ, line.EndPoint + num / 2.0 * -xYZ);
				baseMark3.element = item.Element;
				baseMark3.IsLinkedElement = item.IsLinkedElement;
				list.Add(baseMark3);
				baseMark3 = new BaseMark();
				baseMark3.PPoint = pPoint + num / 2.0 * xYZ;
				baseMark3.Line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint + num / 2.0 * xYZ, line.EndPoint + num / 2.0 * xYZ);
				baseMark3.element = item.Element;
				baseMark3.IsLinkedElement = item.IsLinkedElement;
				list.Add(baseMark3);
				break;
			}
			}
			return list;
		}
		/// <summary>
		/// Returns one face of an element. sameVector true takes the face away from basePoint, on
		/// the side the basePoint-to-line direction points; false takes the face toward basePoint.
		/// Pipes and grids always give their centreline. With the wall example from GetBaseMark,
		/// true gives x = 2.25 and false gives x = 1.75. For other types only element and
		/// IsLinkedElement are filled in, and PPoint and Line stay unset.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static BaseMark GetSingleBaseMark(FilterType item, XYZ basePoint, bool sameVector = false)
		{
			if (item == null)
			{
				return null;
			}
			double num = 0.0;
			JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line = item.Line;
			line.MakeUnBound();
			XYZ pPoint = line.GetProject(basePoint);
			XYZ xYZ = pPoint.Subtract(basePoint).Normalize();
			BaseMark baseMark = new BaseMark();
			baseMark.element = item.Element;
			baseMark.IsLinkedElement = item.IsLinkedElement;
			switch (item.Type)
			{
			case OperatorType.Grid:
			case OperatorType.Pipe:
				baseMark.PPoint = pPoint;
				baseMark.Line = line;
				break;
			case OperatorType.Duct:
			{
				Duct duct = item.Element as Duct;
				num = RevitToolsHelp.getDiameterOrWitdh(duct);
				if (sameVector)
				{
					baseMark.PPoint = pPoint + num / 2.0 * xYZ;
					baseMark.Line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint + num / 2.0 * xYZ, line.EndPoint + num / 2.0 * xYZ);
				}
				else
				{
					baseMark.PPoint = pPoint + num / 2.0 * -xYZ;
					baseMark.Line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint + num / 2.0 * -xYZ, line.EndPoint + num / 2.0 * -xYZ);
				}
				break;
			}
			case OperatorType.CableTray:
			{
				CableTray cableTray = item.Element as CableTray;
				num = cableTray.Width;
				if (sameVector)
				{
					baseMark.PPoint = pPoint + num / 2.0 * xYZ;
					baseMark.Line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint + num / 2.0 * xYZ, line.EndPoint + num / 2.0 * xYZ);
				}
				else
				{
					baseMark.PPoint = pPoint + num / 2.0 * -xYZ;
					baseMark.Line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint + num / 2.0 * -xYZ, line.EndPoint + num / 2.0 * -xYZ);
				}
				break;
			}
			case OperatorType.Wall:
			{
				Wall wall = item.Element as Wall;
				num = wall.Width;
				if (sameVector)
				{
					baseMark.PPoint = pPoint + num / 2.0 * xYZ;
					baseMark.Line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint + num / 2.0 * xYZ, line.EndPoint + num / 2.0 * xYZ);
				}
				else
				{
					baseMark.PPoint = pPoint + num / 2.0 * -xYZ;
					baseMark.Line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint + num / 2.0 * -xYZ, line.EndPoint + num / 2.0 * -xYZ);
				}
				break;
			}
			}
			return baseMark;
		}
		/// <summary>
		/// True only when the list holds at least one grid and at least one wall. Null or fewer
		/// than two items give false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ExistGridAndWall(IList<FilterType> elements)
		{
			if (elements == null || elements.Count < 2)
			{
				return false;
			}
			bool result = false;
			bool result2 = false;
			foreach (FilterType element in elements)
			{
				if (element.Type == OperatorType.Grid)
				{
					result = true;
				}
				else if (element.Type == OperatorType.Wall)
				{
					result2 = true;
				}
			}
			if (result && result2)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Collects every pipe, duct, cable tray, grid and wall from the host and linked models
		/// whose line, projected onto workPlane, crosses the picked segment. Candidates first pass
		/// a height test against the active view's range. Then elements hidden in the view are
		/// skipped and linked geometry is moved into host coordinates. Sloped and horizontal items
		/// become FilterType entries carrying their projected line. Vertical MEP goes through
		/// AddByTwoVerticalLines, which stores crossing points instead. The result keeps the
		/// collector's order, not distance order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IList<FilterType> GetElementByTwoPoint(Document document, XYZ pStartPoint, XYZ pEndPoint, Plane workPlane)
		{
			ElementClassFilter filter = new ElementClassFilter(typeof(Pipe));
			ElementClassFilter filter2 = new ElementClassFilter(typeof(Duct));
			ElementClassFilter filter3 = new ElementClassFilter(typeof(CableTray));
			ElementClassFilter filter4 = new ElementClassFilter(typeof(Grid));
			ElementClassFilter filter5 = new ElementClassFilter(typeof(Wall));
			IList<ElementFilter> filters = new List<ElementFilter>
			{
				filter,
				filter2,
				filter3,
				filter4,
				filter5
			};
			LogicalOrFilter logicalOrFilter = new LogicalOrFilter(filters);
			// The collector also walks linked documents. Each bean carries the element and, for
			// linked ones, a link instance that GetTotalTransform turns into a host-coordinate
			// transform.
			VelbeNex.ElementSearchUtility.LinkDocumentSuite.FilteredElementCollectorLinkDocument filteredElementCollectorLinkDocument = new VelbeNex.ElementSearchUtility.LinkDocumentSuite.FilteredElementCollectorLinkDocument(document);
			List<VelbeNex.ElementSearchUtility.LinkDocumentSuite.BaseLinkDocumentResultBean> list = filteredElementCollectorLinkDocument.WherePassLinkDoc(logicalOrFilter).ToBeans();
			// Elements [0] and [1] serve as the lower and upper Z bounds in the height test below.
			double[] realViewRange = RevitToolsHelp.GetRealViewRange(document.ActiveView);
			List<VelbeNex.ElementSearchUtility.LinkDocumentSuite.BaseLinkDocumentResultBean> list2 = new List<VelbeNex.ElementSearchUtility.LinkDocumentSuite.BaseLinkDocumentResultBean>();
			foreach (VelbeNex.ElementSearchUtility.LinkDocumentSuite.BaseLinkDocumentResultBean item in list)
			{
				// Items without a location curve are kept only if they are grids, so grids skip
				// the height test.
				if (!(item.UseElement.Location is LocationCurve locationCurve))
				{
					if (item.UseElement is Grid)
					{
						list2.Add(item);
					}
					continue;
				}
				Curve curve = locationCurve.Curve;
				if (curve == null)
				{
					continue;
				}
				if (item.UseLinkeInstance != null)
				{
					Transform linkTransform = item.GetTotalTransform();
					if (linkTransform != null)
					{
						curve = curve.CreateTransformed(linkTransform);
					}
				}
				// Endpoint heights and bounds are rounded to three decimals before comparing. An
				// item passes when either end lies in [low, high): with a range of 0 to 10, an
				// item whose only end inside the range sits at Z = 10 fails.
				double val = Math.Round(curve.GetEndPoint(0).Z, 3, MidpointRounding.AwayFromZero);
				double val2 = Math.Round(curve.GetEndPoint(1).Z, 3, MidpointRounding.AwayFromZero);
				realViewRange[0] = Math.Round(realViewRange[0], 3, MidpointRounding.AwayFromZero);
				realViewRange[1] = Math.Round(realViewRange[1], 3, MidpointRounding.AwayFromZero);
				if ((val >= realViewRange[0] && val < realViewRange[1]) || (val2 >= realViewRange[0] && val2 < realViewRange[1]))
				{
					list2.Add(item);
				}
				else if (IsParallelTo(curve.GetEndPoint(1) - curve.GetEndPoint(0), XYZ.BasisZ) && (val >= realViewRange[0] || val2 >= realViewRange[0]) && (val <= realViewRange[1] || val2 <= realViewRange[1]))
				{
					// Vertical curves can span the range with both ends outside it. They pass when
					// one end is at or above low and one is at or below high. Example: with a
					// range of 0 to 10, a riser from Z = -5 to 20 passes, while one from 12 to 20
					// fails.
					list2.Add(item);
				}
			}
			bool bIsLink = false;
			OperatorType type = OperatorType.Undefined;
			IList<FilterType> list3 = new List<FilterType>();
			foreach (VelbeNex.ElementSearchUtility.LinkDocumentSuite.BaseLinkDocumentResultBean item2 in list2)
			{
				Curve curve2 = null;
				Element element = item2.UseElement;
				// Host element: if hidden in the active view it is skipped. Grids read Grid.Curve;
				// the other types read their location curve.
				if (item2.UseLinkeInstance == null)
				{
					bIsLink = false;
					if (element is Pipe pipe)
					{
						if (pipe.IsHidden(document.ActiveView))
						{
							continue;
						}
						type = OperatorType.Pipe;
						curve2 = (pipe.Location as LocationCurve).Curve;
					}
					else if (element is Duct duct)
					{
						if (duct.IsHidden(document.ActiveView))
						{
							continue;
						}
						type = OperatorType.Duct;
						curve2 = (duct.Location as LocationCurve).Curve;
					}
					else if (element is CableTray cableTray)
					{
						if (cableTray.IsHidden(document.ActiveView))
						{
							continue;
						}
						type = OperatorType.CableTray;
						curve2 = (cableTray.Location as LocationCurve).Curve;
					}
					else if (element is Grid grid)
					{
						if (grid.IsHidden(document.ActiveView))
						{
							continue;
						}
						type = OperatorType.Grid;
						curve2 = grid.Curve;
					}
					else if (element is Wall wall)
					{
						if (wall.IsHidden(document.ActiveView))
						{
							continue;
						}
						type = OperatorType.Wall;
						curve2 = (wall.Location as LocationCurve).Curve;
					}
				}
				else
				{
					// Linked element: without a transform it cannot be placed in host coordinates
					// and is skipped. Its curve is transformed once the type is known.
					bIsLink = true;
					Transform totalTransform = item2.GetTotalTransform();
					if (totalTransform == null)
					{
						continue;
					}
					if (element is Pipe pipe2)
					{
						if (pipe2.IsHidden(document.ActiveView))
						{
							continue;
						}
						type = OperatorType.Pipe;
						curve2 = (pipe2.Location as LocationCurve).Curve;
					}
					else if (element is Duct duct2)
					{
						if (duct2.IsHidden(document.ActiveView))
						{
							continue;
						}
						type = OperatorType.Duct;
						curve2 = (duct2.Location as LocationCurve).Curve;
					}
					else if (element is CableTray cableTray2)
					{
						if (cableTray2.IsHidden(document.ActiveView))
						{
							continue;
						}
						type = OperatorType.CableTray;
						curve2 = (cableTray2.Location as LocationCurve).Curve;
					}
					else if (element is Grid grid2)
					{
						if (grid2.IsHidden(document.ActiveView))
						{
							continue;
						}
						type = OperatorType.Grid;
						curve2 = grid2.Curve;
					}
					else if (element is Wall wall2)
					{
						if (wall2.IsHidden(document.ActiveView))
						{
							continue;
						}
						type = OperatorType.Wall;
						curve2 = (wall2.Location as LocationCurve).Curve;
					}
					curve2 = curve2.CreateTransformed(totalTransform);
				}
				// The picked segment is projected onto workPlane so that it and the element line
				// lie in the same plane for the crossing test.
				JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(GetProject(pStartPoint, workPlane), GetProject(pEndPoint, workPlane));
				// A vertical item projects to a point, so its cross-section is tested against the
				// picked line by AddByTwoVerticalLines. That call adds an entry only on a hit.
				if (IsParallelTo(curve2.GetEndPoint(1) - curve2.GetEndPoint(0), XYZ.BasisZ))
				{
					AddByTwoVerticalLines(ref list3, item2, bIsLink, line, type);
					continue;
				}
				// A curve whose projected endpoints lie within 0.001 of each other has no usable
				// line to cross and is skipped.
				XYZ startPoint = GetProject(curve2.GetEndPoint(0), workPlane);
				XYZ endPoint = GetProject(curve2.GetEndPoint(1), workPlane);
				if (startPoint.IsAlmostEqualTo(endPoint, 0.001))
				{
					continue;
				}
				JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineExtend = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(startPoint, endPoint);
				// Only items whose projected line meets the picked segment are kept. The stored
				// Line is the projected one, and the distance and mark methods work from it.
				if (!(lineExtend.Line == null))
				{
					XYZ xYZ = line.IntersectionPoint(lineExtend.Line);
					if (xYZ != null)
					{
						FilterType item = new FilterType
						{
							VercialPipe = false,
							Element = element,
							Line = lineExtend,
							Type = type,
							IsLinkedElement = bIsLink
						};
						list3.Add(item);
					}
				}
			}
			return list3;
		}
		/// <summary>
		/// Normalizes both vectors and accepts either the same or the opposite direction within
		/// IsAlmostEqualTo's default tolerance. Example: (0,0,-3) against BasisZ normalizes to
		/// (0,0,-1), which equals the negated BasisZ, so the result is true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsParallelTo(XYZ vec1, XYZ vec2)
		{
			XYZ xYZ = vec1.Normalize();
			XYZ xYZ2 = vec2.Normalize();
			if (!(xYZ.IsAlmostEqualTo(xYZ2)))
			{
				return xYZ.IsAlmostEqualTo(xYZ2.Negate());
			}
			return true;
		}
		/// <summary>
		/// Converts the given elements into SectionDimData points where the projected picked
		/// segment crosses them in a section view. Each element gives no entry, one entry (a pipe
		/// crossing, a round profile's centre, a grid, a level) or two, one per face. Entries that
		/// measure the same way share one dimension Line. yLevelLine is used by walls, grids and
		/// in-plane MEP not parallel to the view's right direction; xLevelLine by levels and
		/// horizontal in-plane MEP. The first element that needs one builds it. bIsVerticalSec
		/// selects cross-section handling for MEP.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<SectionDimData> GetElementByTwoPoint(Document document, bool bIsVerticalSec, List<Element> elems, XYZ pStartPoint, XYZ pEndPoint, Plane workPlane)
		{
			List<SectionDimData> list = new List<SectionDimData>();
			JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(GetProject(pStartPoint, workPlane), GetProject(pEndPoint, workPlane));
			_ = line.LineVector.AngleTo(document.ActiveView.RightDirection);
			// yLierarchyLine and vLierarchyLine are the picked segment's components along the
			// view's right and up directions. Each is found by projecting the segment's end onto
			// an unbounded line through its start. Example: with right along X and up along Y, a
			// segment from (0,0) to (3,4) gives (0,0)-(3,0) and (0,0)-(0,4).
			Line item = Line.CreateUnbound(line.StartPoint, document.ActiveView.RightDirection);
			XYZ xyzpoint = item.Project(line.EndPoint).XYZPoint;
			JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend yLierarchyLine = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint, xyzpoint);
			item = Line.CreateUnbound(line.StartPoint, document.ActiveView.UpDirection);
			xyzpoint = item.Project(line.EndPoint).XYZPoint;
			JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend vLierarchyLine = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(line.StartPoint, xyzpoint);
			JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend yLevelLine = null;
			JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend xLevelLine = null;
			foreach (Element item2 in elems)
			{
				// A wall becomes a vertical line at the projected first endpoint of its location
				// curve, spanning the base and top heights from GetWallLevelHeight. A crossing
				// yields two entries, at that line's midpoint shifted half the wall width each way
				// along the view's right direction. Example: base 0, top 10 and width 1 give Z = 5
				// and offsets of ±0.5.
				if (item2 is Wall)
				{
					Wall wall = item2 as Wall;
					double baseWallValue = 0.0;
					double topWallValue = 0.0;
					GetWallLevelHeight(item2 as Wall, ref baseWallValue, ref topWallValue);
					LocationCurve locationCurve = item2.Location as LocationCurve;
					Curve curve = locationCurve.Curve;
					XYZ startPoint = GetProject(curve.GetEndPoint(0), workPlane);
					startPoint = new XYZ(startPoint.X, startPoint.Y, baseWallValue);
					XYZ endPoint = new XYZ(startPoint.X, startPoint.Y, topWallValue);
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineExtend = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(startPoint, endPoint);
					XYZ xYZ = line.IntersectionPoint(lineExtend.Line);
					if (xYZ == null)
					{
						continue;
					}
					double weightOrDiameter = wall.Width;
					XYZ xYZ2 = (startPoint + endPoint) / 2.0;
					XYZ xYZ3 = xYZ2 + document.ActiveView.RightDirection * weightOrDiameter / 2.0;
					XYZ xYZ4 = xYZ2 - document.ActiveView.RightDirection * weightOrDiameter / 2.0;
					if (yLevelLine == null)
					{
						yLevelLine = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(xYZ3, xYZ4);
					}
					SectionDimData item3 = new SectionDimData
					{
						Element = item2,
						Type = OperatorType.Wall,
						VercialPipe = false,
						Line = yLevelLine,
						LocationLine = lineExtend,
						PointPro = xYZ3
					};
					list.Add(item3);
					item3 = new SectionDimData
					{
						Element = item2,
						VercialPipe = false,
						Line = yLevelLine,
						LocationLine = lineExtend,
						PointPro = xYZ4
					};
					list.Add(item3);
				}
				else if (item2 is Floor)
				{
					// A floor uses the edges of its upward-facing top face. The projected edge
					// start points are sorted with PointSort, and the first and last bound the
					// top. A crossing gives two Floor entries: one at the top's midpoint and one
					// at that point lowered by the floor thickness, both on the vertical segment
					// between them.
					List<Curve> list2 = CalFaceCurve(item2, XYZ.BasisZ);
					List<XYZ> list3 = new List<XYZ>();
					foreach (Curve item4 in list2)
					{
						list3.Add(GetProject(item4.GetEndPoint(0), workPlane));
					}
					list3.Sort(new PointSort());
					if (list3.Count <= 0)
					{
						continue;
					}
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineExtend2 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(list3[0], list3[list3.Count - 1]);
					XYZ xYZ5 = line.IntersectionPoint(lineExtend2.Line);
					if (xYZ5 == null || list3.Count <= 0)
					{
						continue;
					}
					double transformCoefficient = item2.get_Parameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM).AsDouble();
					XYZ xYZ6 = (list3[0] + list3[list3.Count - 1]) / 2.0;
					XYZ pointPro = xYZ6 - transformCoefficient * XYZ.BasisZ;
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend locationLine = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(list3[0], list3[list3.Count - 1]);
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineExtend3 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(xYZ6, pointPro);
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend locationLine2 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(list3[0] - transformCoefficient * XYZ.BasisZ, list3[list3.Count - 1] - transformCoefficient * XYZ.BasisZ);
					SectionDimData item3 = new SectionDimData
					{
						Element = item2,
						Line = lineExtend3,
						Type = OperatorType.Floor,
						LocationLine = locationLine,
						VercialPipe = true,
						PointPro = xYZ6
					};
					list.Add(item3);
					item3 = new SectionDimData
					{
						Element = item2,
						Line = lineExtend3,
						Type = OperatorType.Floor,
						LocationLine = locationLine2,
						VercialPipe = true,
						PointPro = pointPro
					};
					list.Add(item3);
				}
				else if (item2 is Grid)
				{
					// A grid becomes a very tall vertical line through its projected first
					// endpoint. A crossing gives one entry at the crossing point. If yLevelLine is
					// still unset, it is built one unit either side of the crossing along the
					// view's right direction.
					Grid grid = item2 as Grid;
					XYZ xYZ7 = GetProject(grid.Curve.GetEndPoint(0), workPlane);
					XYZ startPoint = new XYZ(xYZ7.X, xYZ7.Y, 32808.39895013123);
					XYZ endPoint = new XYZ(xYZ7.X, xYZ7.Y, -32808.39895013123);
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineExtend4 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(startPoint, endPoint);
					XYZ xYZ8 = line.IntersectionPoint(lineExtend4.Line);
					if (xYZ8 == null)
					{
						continue;
					}
					XYZ startPoint2 = xYZ8 + document.ActiveView.RightDirection;
					XYZ endPoint2 = xYZ8 - document.ActiveView.RightDirection;
					if (yLevelLine == null)
					{
						yLevelLine = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(startPoint2, endPoint2);
					}
					SectionDimData item3 = new SectionDimData
					{
						Type = OperatorType.Grid,
						Element = item2,
						VercialPipe = false,
						Line = yLevelLine,
						LocationLine = lineExtend4,
						PointPro = xYZ8
					};
					list.Add(item3);
				}
				else if (item2 is Level)
				{
					// A level becomes a very long horizontal line at its elevation, through the
					// midpoint of the picked points and projected onto workPlane. The crossing
					// gives one entry typed Floor, on xLevelLine, which is built one unit either
					// side of the crossing along the view's up direction.
					Level level = item2 as Level;
					XYZ xYZ9 = (pStartPoint + pEndPoint) / 2.0;
					xYZ9 = new XYZ(xYZ9.X, xYZ9.Y, level.Elevation);
					xYZ9 = GetProject(xYZ9, workPlane);
					XYZ startPoint = xYZ9 + document.ActiveView.RightDirection * 10000000.0 / 304.8;
					XYZ endPoint = xYZ9 - document.ActiveView.RightDirection * 10000000.0 / 304.8;
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineExtend5 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(startPoint, endPoint);
					XYZ xYZ10 = line.IntersectionPoint(lineExtend5.Line);
					if (xYZ10 == null)
					{
						continue;
					}
					XYZ startPoint2 = xYZ10 + document.ActiveView.UpDirection;
					XYZ endPoint2 = xYZ10 - document.ActiveView.UpDirection;
					if (xLevelLine == null)
					{
						xLevelLine = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(startPoint2, endPoint2);
					}
					SectionDimData item3 = new SectionDimData
					{
						Element = item2,
						Line = xLevelLine,
						Type = OperatorType.Floor,
						LocationLine = lineExtend5,
						VercialPipe = true,
						PointPro = xYZ10
					};
					list.Add(item3);
				}
				else if (bIsVerticalSec)
				{
					// MEP cut across by the section: faces whose normal equals the view direction
					// give the element's profile. Only the first edge is inspected, because the
					// loop body ends in break. An arc there marks a round profile and supplies its
					// centre and radius.
					LocationCurve locationCurve2 = item2.Location as LocationCurve;
					Curve curve2 = locationCurve2.Curve;
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lierarchyLine = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(curve2.GetEndPoint(0), curve2.GetEndPoint(1));
					List<Curve> list4 = new List<Curve>();
					OperatorType type = OperatorType.CableTray;
					if (item2 is CableTray)
					{
						list4 = CalFaceCurve(item2, document.ActiveView.ViewDirection);
						type = OperatorType.CableTray;
					}
					else if (item2 is Duct)
					{
						list4 = CalFaceCurve(item2, document.ActiveView.ViewDirection);
						type = OperatorType.Duct;
					}
					else if (item2 is Pipe)
					{
						list4 = CalFaceCurve(item2, document.ActiveView.ViewDirection);
						type = OperatorType.Pipe;
					}
					bool isArc = false;
					XYZ center = XYZ.Zero;
					double radius = 0.0;
					foreach (Curve item5 in list4)
					{
						if (item5 is Arc arc)
						{
							isArc = true;
							center = arc.Center;
							radius = arc.Radius;
						}
						break;
					}
					// The entry's dimension line is the picked segment, or its pure right or up
					// component when the segment is parallel to one of them within 0.1. Nearly
					// straight picks then measure along the view axes.
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line2 = line;
					if (yLierarchyLine.Line != null && line.IsParallel(yLierarchyLine.Line, 0.1))
					{
						line2 = yLierarchyLine;
					}
					else if (vLierarchyLine.Line != null && line.IsParallel(vLierarchyLine.Line, 0.1))
					{
						line2 = vLierarchyLine;
					}
					// Round profile: skipped when the picked line passes farther from the centre
					// than the radius. Otherwise one entry is made at the projected centre.
					// Example: radius 0.25 at distance 0.3 is skipped.
					if (isArc)
					{
						center = GetProject(center, workPlane);
						if (CommonHelp.LessThan(radius, line.GetDistance(center)))
						{
							continue;
						}
						SectionDimData item3 = new SectionDimData
						{
							Element = item2,
							Type = type,
							Line = line2,
							LocationLine = lierarchyLine,
							VercialPipe = true,
							PointPro = center
						};
						list.Add(item3);
						continue;
					}
					// Rectangular profile: at least one projected edge must meet the picked line.
					// Every edge start point is then projected onto that line, and after sorting
					// the first and last become the two entries.
					List<XYZ> list5 = new List<XYZ>();
					bool flag = false;
					foreach (Curve item6 in list4)
					{
						JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line3 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(GetProject(item6.GetEndPoint(0), workPlane), GetProject(item6.GetEndPoint(1), workPlane));
						XYZ xYZ11 = line.IntersectionPoint(line3.Line);
						if (xYZ11 != null)
						{
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						continue;
					}
					foreach (Curve item7 in list4)
					{
						XYZ project = line.GetProject(item7.GetEndPoint(0));
						list5.Add(project);
					}
					list5.Sort(new PointSort());
					if (list5.Count > 0)
					{
						SectionDimData item3 = new SectionDimData
						{
							Element = item2,
							Line = line2,
							Type = type,
							LocationLine = lierarchyLine,
							VercialPipe = true,
							PointPro = list5[0]
						};
						list.Add(item3);
						item3 = new SectionDimData
						{
							Element = item2,
							Line = line2,
							Type = type,
							LocationLine = lierarchyLine,
							VercialPipe = true,
							PointPro = list5[list5.Count - 1]
						};
						list.Add(item3);
					}
				}
				else
				{
					// MEP running in the view plane: its projected location line must cross the
					// picked segment. The crossing is shifted by half the size from
					// GetWidthorDiameter along the in-plane normal, which is the location
					// direction crossed with the view direction. Pipes give one entry at the
					// crossing; ducts and trays give one per side.
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineExtend6 = GetLocationLine(item2, workPlane);
					XYZ xYZ12 = line.IntersectionPoint(lineExtend6.Line);
					if (xYZ12 == null)
					{
						continue;
					}
					List<XYZ> list7 = new List<XYZ>();
					double widthorDiameter = GetWidthorDiameter(item2, document, workPlane);
					XYZ normalize = lineExtend6.Line.Direction.CrossProduct(document.ActiveView.ViewDirection).Normalize();
					XYZ xYZ13 = xYZ12 + normalize * widthorDiameter / 2.0;
					XYZ xYZ14 = xYZ12 - normalize * widthorDiameter / 2.0;
					if (item2 is Pipe)
					{
						list7.Add(xYZ12);
					}
					else
					{
						list7.Add(xYZ13);
						list7.Add(xYZ14);
					}
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineExtend7 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(xYZ13, xYZ14);
					// The segment between the two sides is replaced by a shared line. Items
					// parallel to the view's right direction (within 0.0001) use xLevelLine and
					// the rest use yLevelLine. Only the first item of each kind sets the line;
					// later items take its geometry.
					if (lineExtend6.IsParallel(Line.CreateBound(xYZ12, xYZ12 + document.ActiveView.RightDirection), 0.0001))
					{
						if (xLevelLine == null)
						{
							xLevelLine = lineExtend7;
						}
						else
						{
							lineExtend7 = xLevelLine;
						}
					}
					else if (yLevelLine == null)
					{
						yLevelLine = lineExtend7;
					}
					else
					{
						lineExtend7 = yLevelLine;
					}
					OperatorType type = OperatorType.CableTray;
					if (item2 is CableTray)
					{
						type = OperatorType.CableTray;
					}
					else if (item2 is Duct)
					{
						type = OperatorType.Duct;
					}
					else if (item2 is Pipe)
					{
						type = OperatorType.Pipe;
					}
					if (item2 is Pipe)
					{
						SectionDimData item3 = new SectionDimData
						{
							Element = item2,
							VercialPipe = false,
							Line = lineExtend7,
							LocationLine = lineExtend6,
							PointPro = xYZ12,
							Type = type
						};
						list.Add(item3);
					}
					else
					{
						SectionDimData item3 = new SectionDimData
						{
							Element = item2,
							VercialPipe = false,
							Line = lineExtend7,
							LocationLine = lineExtend6,
							PointPro = xYZ13,
							Type = type
						};
						list.Add(item3);
						item3 = new SectionDimData
						{
							Element = item2,
							VercialPipe = false,
							Line = lineExtend7,
							LocationLine = lineExtend6,
							PointPro = xYZ14,
							Type = type
						};
						list.Add(item3);
					}
				}
			}
			return list;
		}
		/// <summary>
		/// Measures an MEP item's size across its run as seen in the view. The end face whose
		/// normal equals the location line's direction supplies the profile edges. A round profile
		/// returns the first arc's radius doubled. Otherwise the edge start points are projected
		/// onto a line through the location start along the in-view normal, and the distance
		/// between the first and last point after PointSort is the size. A straight location curve
		/// is required. Fewer than two points return 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double GetWidthorDiameter(Element elem, Document document, Plane workPlane)
		{
			List<Curve> list = new List<Curve>();
			XYZ xYZ = XYZ.BasisZ;
			LocationCurve locationCurve = elem.Location as LocationCurve;
			Line line = locationCurve.Curve as Line;
			xYZ = line.Direction;
			if (elem is CableTray)
			{
				list = CalFaceCurve(elem, xYZ);
			}
			else if (elem is Duct)
			{
				list = CalFaceCurve(elem, xYZ);
			}
			else if (elem is Pipe)
			{
				list = CalFaceCurve(elem, xYZ);
			}
			JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend locationLine = GetLocationLine(elem, workPlane);
			// The in-view normal is the projected location vector crossed with the view direction,
			// so the size is measured perpendicular to the run within the view.
			XYZ x = locationLine.LineVector.CrossProduct(document.ActiveView.ViewDirection);
			Line line2 = Line.CreateUnbound(locationLine.StartPoint, x);
			List<XYZ> list2 = new List<XYZ>();
			foreach (Curve item in list)
			{
				if (item is Arc arc)
				{
					return arc.Radius * 2.0;
				}
				list2.Add(line2.Project(item.GetEndPoint(0)).XYZPoint);
			}
			list2.Sort(new PointSort());
			if (list2.Count > 1)
			{
				return list2[0].DistanceTo(list2[list2.Count - 1]);
			}
			return 0.0;
		}
		/// <summary>
		/// Base height is the base level's elevation plus the base offset, and top is base plus the
		/// wall's height parameter. Example: level 3.0, offset 0.5 and height 10 give 3.5 and 13.5.
		/// Both outputs are zeroed first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GetWallLevelHeight(Wall wall, ref double baseWallValue, ref double topWallValue)
		{
			baseWallValue = 0.0;
			topWallValue = 0.0;
			ElementId elementId = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
			Level level = wall.Document.GetElement(elementId) as Level;
			double val = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
			double val2 = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
			baseWallValue = level.Elevation + val;
			topWallValue = baseWallValue + val2;
		}
		/// <summary>
		/// Projects both location-curve endpoints onto workPlane. Any exception, such as an element
		/// without a LocationCurve, is swallowed and gives null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend GetLocationLine(Element elem, Plane workPlane)
		{
			JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend result = null;
			try
			{
				LocationCurve locationCurve = elem.Location as LocationCurve;
				Curve curve = locationCurve.Curve;
				XYZ projectgStart = GetProject(curve.GetEndPoint(0), workPlane);
				XYZ projectgEnd = GetProject(curve.GetEndPoint(1), workPlane);
				result = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(projectgStart, projectgEnd);
			}
			catch
			{
			}
			return result;
		}
		/// <summary>
		/// Handles vertical MEP, whose line projects to a point. The element's upward face supplies
		/// its horizontal cross-section, moved into host coordinates for linked items. If the
		/// picked line meets that section, a FilterType with VercialPipe set and crossing points in
		/// LstPointPro is added: one point for a round section, two extremes for a rectangular one.
		/// Returns whether an entry was added. It also returns false when a linked item has no
		/// transform or no matching edge meets the line.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool AddByTwoVerticalLines(ref IList<FilterType> filterTypes, VelbeNex.ElementSearchUtility.LinkDocumentSuite.BaseLinkDocumentResultBean resultBean, bool bIsLink, JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineInView, OperatorType type)
		{
			Element useElement = resultBean.UseElement;
			List<Curve> list = new List<Curve>();
			if (useElement is CableTray)
			{
				list = CalFaceCurve(useElement, XYZ.BasisZ);
			}
			else if (useElement is Duct)
			{
				list = CalFaceCurve(useElement, XYZ.BasisZ);
			}
			else if (useElement is Pipe)
			{
				list = CalFaceCurve(useElement, XYZ.BasisZ);
			}
			List<Curve> list2 = new List<Curve>();
			if (bIsLink)
			{
				Transform totalTransform = resultBean.GetTotalTransform();
				if (totalTransform == null)
				{
					return false;
				}
				foreach (Curve item4 in list)
				{
					list2.Add(item4.CreateTransformed(totalTransform));
				}
			}
			else
			{
				list2.AddRange(list);
			}
			bool flag = false;
			XYZ xyz = XYZ.Zero;
			double num = 0.0;
			double num2 = 0.0;
			// Only the first edge is read: its start Z sets the height of the test, and an arc
			// marks a round section.
			foreach (Curve item5 in list2)
			{
				num2 = item5.GetEndPoint(0).Z;
				if (item5 is Arc arc)
				{
					flag = true;
					xyz = arc.Center;
					num = arc.Radius;
				}
				break;
			}
			double num3 = lineInView.StartPoint.Z;
			// The picked segment is moved to the face height so the crossing test happens in the
			// section's plane. The segment's original start Z is kept for the stored point of a
			// round section.
			lineInView = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(new XYZ(lineInView.StartPoint.X, lineInView.StartPoint.Y, num2), new XYZ(lineInView.EndPoint.X, lineInView.EndPoint.Y, num2));
			if (flag)
			{
				// Round section: rejected when the line passes farther from the centre than the
				// radius. Otherwise the centre's foot on the line is stored at the picked
				// segment's original height.
				XYZ pt = lineInView.GetProject(xyz);
				if (CommonHelp.LessThan(num, lineInView.GetDistance(xyz)))
				{
					return false;
				}
				List<XYZ> list3 = new List<XYZ>();
				list3.Add(new XYZ(pt.X, pt.Y, num3));
				FilterType item = new FilterType
				{
					VercialPipe = true,
					Element = useElement,
					Type = type,
					LstPointPro = list3,
					IsLinkedElement = bIsLink
				};
				filterTypes.Add(item);
				return true;
			}
			// Rectangular section: at least one edge must meet the line. After sorting the
			// projected edge start points, the first and last become the two stored points, at the
			// face height.
			bool flag2 = false;
			foreach (Curve item6 in list2)
			{
				XYZ xYZ = lineInView.IntersectionPoint(item6);
				if (xYZ != null)
				{
					flag2 = true;
					break;
				}
			}
			if (!flag2)
			{
				return false;
			}
			List<XYZ> list4 = new List<XYZ>();
			foreach (Curve item7 in list2)
			{
				XYZ project = lineInView.GetProject(item7.GetEndPoint(0));
				list4.Add(project);
			}
			list4.Sort(new PointSort());
			List<XYZ> list5 = new List<XYZ>();
			if (list4.Count > 0)
			{
				list5.Add(list4[0]);
				list5.Add(list4[list4.Count - 1]);
			}
			FilterType item2 = new FilterType
			{
				VercialPipe = true,
				Element = useElement,
				Type = type,
				LstPointPro = list5,
				IsLinkedElement = bIsLink
			};
			filterTypes.Add(item2);
			return true;
		}
		/// <summary>
		/// Finds a planar face whose normalized normal almost equals normal and returns the edges
		/// of all its loops. The direction must match, not its opposite, so BasisZ finds
		/// upward-facing faces. The break only leaves the inner loop, so when several solids have
		/// such a face, the match from the last of them is used. No match gives an empty list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static List<Curve> CalFaceCurve(Element ThisElement, XYZ normal)
		{
			List<Curve> list = new List<Curve>();
			PlanarFace planarFace = null;
			foreach (Solid lstSolid in GetLstSolid(ThisElement))
			{
				foreach (PlanarFace solidPlanarFace in GetSolidPlanarFace(lstSolid))
				{
					if (solidPlanarFace.FaceNormal.Normalize().IsAlmostEqualTo(normal.Normalize()))
					{
						planarFace = solidPlanarFace;
						break;
					}
				}
			}
			if (planarFace == null)
			{
				return list;
			}
			list.AddRange(LstCvLoop2LstCurve(planarFace.GetEdgesAsCurveLoops().ToList()));
			return list;
		}
		/// <summary>
		/// Flattens the loops into one list, loop by loop in their given order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<Curve> LstCvLoop2LstCurve(List<CurveLoop> lstCurveLoop)
		{
			List<Curve> list = new List<Curve>();
			foreach (CurveLoop item in lstCurveLoop)
			{
				list.AddRange(item.Cast<Curve>().ToList());
			}
			return list;
		}
		/// <summary>
		/// Reads the element's geometry with default Options and gathers its solids, including
		/// those nested inside geometry instances.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<Solid> GetLstSolid(Element ThisElement)
		{
			List<Solid> list = new List<Solid>();
			Options options = new Options();
			GeometryElement useGermetry = ThisElement.get_Geometry(options);
			GetLstSolid(useGermetry, ref list);
			return list;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GetLstSolid(GeometryElement useGermetry, ref List<Solid> lstSolid, Transform useTransform = null)
		{
			// Solids are added, transformed by useTransform when one is given. For a geometry
			// instance the walk descends into its symbol geometry with the instance transform, or
			// with useTransform multiplied by it when nested. Solids therefore end up in the
			// outermost geometry's coordinates. Other geometry objects are ignored.
			foreach (GeometryObject item in useGermetry)
			{
				if (null != (item as Solid))
				{
					Solid solid = item as Solid;
					if (useTransform != null)
					{
						solid = SolidUtils.CreateTransformed(solid, useTransform);
					}
					lstSolid.Add(solid);
				}
				else if (null != (item as GeometryInstance))
				{
					GeometryInstance geometryInstance = item as GeometryInstance;
					Transform transform = geometryInstance.Transform;
					if (useTransform != null)
					{
						transform = useTransform.Multiply(transform);
					}
					GeometryElement symbolGeometry = geometryInstance.SymbolGeometry;
					GetLstSolid(symbolGeometry, ref lstSolid, transform);
				}
			}
		}
		/// <summary>
		/// Keeps only planar faces; curved faces of the solid are dropped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<PlanarFace> GetSolidPlanarFace(Solid solid)
		{
			List<PlanarFace> list = new List<PlanarFace>();
			foreach (Face face in solid.Faces)
			{
				if (face is PlanarFace)
				{
					list.Add(face as PlanarFace);
				}
			}
			return list;
		}
		/// <summary>
		/// Orthogonal projection of p onto the plane, written out coordinate by coordinate. It
		/// equals p − ((p − origin)·n / |n|²)·n, so the normal need not be unit length. Example:
		/// origin (0,0,5), normal (0,0,1) and p (1,2,9) give (1,2,5). A null plane returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static XYZ GetProject(XYZ p, Plane plane)
		{
			if (plane == null)
			{
				return null;
			}
			XYZ origin = plane.Origin;
			_ = plane.XVec;
			_ = plane.YVec;
			XYZ normal = plane.Normal;
			double x = (normal.X * normal.Y * origin.Y + normal.Y * normal.Y * p.X - normal.X * normal.Y * p.Y + normal.X * normal.Z * origin.Z + normal.Z * normal.Z * p.X - normal.X * normal.Z * p.Z + normal.X * normal.X * origin.X) / (normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
			double y = (normal.Y * normal.Z * origin.Z + normal.Z * normal.Z * p.Y - normal.Y * normal.Z * p.Z + normal.Y * normal.X * origin.X + normal.X * normal.X * p.Y - normal.X * normal.Y * p.X + normal.Y * normal.Y * origin.Y) / (normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
			double z = (normal.X * origin.X * normal.Z + normal.X * normal.X * p.Z - normal.X * p.X * normal.Z + normal.Y * origin.Y * normal.Z + normal.Y * normal.Y * p.Z - normal.Y * p.Y * normal.Z + normal.Z * normal.Z * origin.Z) / (normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
			return new XYZ(x, y, z);
		}
		/// <summary>
		/// Groups items whose Line is parallel, within 0.0001, to the Line of the first unassigned
		/// item in each group. Later items flagged VercialPipe never join another item's group, but
		/// each still starts a group of its own. Order within groups follows the input.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<List<SectionDimData>> FilterParallelPipes(List<SectionDimData> elements)
		{
			List<List<SectionDimData>> list = new List<List<SectionDimData>>();
			List<SectionDimData> list2 = new List<SectionDimData>();
			for (int i = 0; i < elements.Count; i++)
			{
				if (list2.Contains(elements[i]))
				{
					continue;
				}
				List<SectionDimData> list3 = new List<SectionDimData>();
				list3.Add(elements[i]);
				list2.Add(elements[i]);
				for (int j = i + 1; j < elements.Count; j++)
				{
					// Each j is checked against the group's first item only, not against the other
					// members.
					if (!elements[j].VercialPipe && elements[i].Line.IsParallel(elements[j].Line.Line, 0.0001))
					{
						list3.Add(elements[j]);
						list2.Add(elements[j]);
					}
				}
				list.Add(list3);
			}
			return list;
		}
		/// <summary>
		/// Groups items whose Line is parallel, within 0.0001, to the first unassigned item's Line.
		/// Example: [A, B, C] with only A parallel to C gives [[A, C], [B]].
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IList<IList<FilterType>> FilterParallelPipes(IList<FilterType> elements)
		{
			IList<IList<FilterType>> list = new List<IList<FilterType>>();
			IList<FilterType> list2 = new List<FilterType>();
			for (int i = 0; i < elements.Count - 1; i++)
			{
				if (list2.Contains(elements[i]))
				{
					continue;
				}
				IList<FilterType> list3 = new List<FilterType>();
				list3.Add(elements[i]);
				list2.Add(elements[i]);
				for (int j = i + 1; j < elements.Count; j++)
				{
					if (elements[i].Line.IsParallel(elements[j].Line.Line, 0.0001))
					{
						list3.Add(elements[j]);
						list2.Add(elements[j]);
					}
				}
				list.Add(list3);
			}
			return list;
		}
		/// <summary>
		/// In-place exchange sort, ascending by GetDistance from pEndPOint to each item's Line.
		/// After the inner loop, position i holds the nearest remaining item. Equal distances are
		/// not kept in input order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Sort(IList<FilterType> list, XYZ pEndPOint)
		{
			double num = 0.0;
			double num2 = 0.0;
			FilterType filterType = null;
			for (int i = 0; i < list.Count - 1; i++)
			{
				for (int j = i + 1; j < list.Count; j++)
				{
					// Distances are recomputed for every comparison rather than cached, so the
					// cost grows with the square of the list size.
					num = GetDistance(list[i].Line, pEndPOint);
					num2 = GetDistance(list[j].Line, pEndPOint);
					if (num > num2)
					{
						filterType = list[i];
						list[i] = list[j];
						list[j] = filterType;
					}
				}
			}
		}
		/// <summary>
		/// Distance from Point to the point LineExtend.GetProject returns, multiplied by 304.8 to
		/// give millimetres from Revit's internal feet.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double GetDistance(JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line, XYZ Point)
		{
			XYZ pProject = line.GetProject(Point);
			double num = pProject.DistanceTo(Point);
			return num * 304.8;
		}
		/// <summary>
		/// Distance from point to the element's face toward it, in the same scaled units. Walls,
		/// pipes, ducts and trays step back half their size from the foot of the perpendicular
		/// toward the point; grids use the line itself. Pipe size comes from
		/// PipeExtend.GetWeightOrDiameter. Example: point at the origin, duct centreline 2 away and
		/// width 1 put the face at 1.5, giving 457.2.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double GetDistance(FilterType filterType, XYZ point)
		{
			XYZ xYZ = null;
			double num = 0.0;
			JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line = filterType.Line;
			line.MakeUnBound();
			XYZ project = line.GetProject(point);
			XYZ xyz = project.Subtract(point).Normalize();
			switch (filterType.Type)
			{
			case OperatorType.Wall:
			{
				Wall wall = filterType.Element as Wall;
				num = wall.Width;
				xYZ = project + num / 2.0 * -xyz;
				break;
			}
			case OperatorType.Grid:
				xYZ = project;
				break;
			case OperatorType.Pipe:
			{
				Pipe element2 = filterType.Element as Pipe;
				PipeExtend<Pipe> pipeExtend = new PipeExtend<Pipe>(element2);
				num = pipeExtend.GetWeightOrDiameter();
				xYZ = project + num / 2.0 * -xyz;
				break;
			}
			case OperatorType.Duct:
			{
				Duct duct = filterType.Element as Duct;
				num = RevitToolsHelp.getDiameterOrWitdh(duct);
				xYZ = project + num / 2.0 * -xyz;
				break;
			}
			case OperatorType.CableTray:
			{
				CableTray cableTray = filterType.Element as CableTray;
				num = cableTray.Width;
				xYZ = project + num / 2.0 * -xyz;
				break;
			}
			}
			double num2 = point.DistanceTo(xYZ);
			return num2 * 304.8;
		}
		/// <summary>
		/// Angle in degrees from line0's direction to line1's, measured about BasisZ. Values within
		/// 0.001 of 360 or of 180 fold toward 0, and anything in (0, 5) or (355, 360) is set to 0.
		/// Example: 179.9995 becomes 0.0005 and then 0; 3 becomes 0; 90 stays 90. Any exception
		/// returns 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static double GetAngle(Line line0, Line line1)
		{
			try
			{
				double num = line0.Direction.AngleOnPlaneTo(line1.Direction, XYZ.BasisZ);
				double num2 = ((180.0 * num) / Math.PI);
				if (Math.Abs(360.0 - num2) < 0.001)
				{
					num2 = Math.Abs(num2 - 360.0);
				}
				if (Math.Abs(180.0 - num2) < 0.001)
				{
					num2 = Math.Abs(num2 - 180.0);
				}
				if (num2 > 0.0 && num2 < 5.0 || (num2 < 360.0 && num2 > 355.0))
				{
					num2 = 0.0;
				}
				return num2;
			}
			catch
			{
				return 0.0;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void StoreData(Element element, IDictionary<string, string> data, bool isAppend = true)
		{
			Guid guid = new Guid("8DE6FD3C-5572-444d-A267-891D26AE59C0");
			// The schema is looked up by a fixed GUID and built on first use, with public read and
			// write access and one string-to-string map field named DATA.
			Schema schema = Schema.Lookup(guid);
			if (schema == null)
			{
				SchemaBuilder schemaBuilder = new SchemaBuilder(guid);
				schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
				schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
				schemaBuilder.SetVendorId("Dynamo");
				schemaBuilder.AddMapField("DATA", typeof(string), typeof(string));
				schemaBuilder.SetSchemaName("klineconduitdata");
				schema = schemaBuilder.Finish();
			}
			// Reuses the element's existing entity for this schema, or starts a new empty one.
			Entity entity = element.GetEntity(schema);
			if (entity == null || entity.Schema == null)
			{
				entity = new Entity(schema);
			}
			Field field = schema.GetField("DATA");
			// Append merge: the first stored value is joined with the first incoming value by ';',
			// and the result is written back into the caller's data. Example: stored {"A":"1"}
			// with data {"B":"2"} becomes {"B":"1;2"}.
			if (field != null && entity != null && isAppend)
			{
				IDictionary<string, string> dictionary = entity.Get<IDictionary<string, string>>(field);
				if (dictionary != null && dictionary.Count > 0)
				{
					string text = dictionary.Keys.FirstOrDefault();
					string text2 = dictionary[text];
					string key = data.Keys.FirstOrDefault();
					string value = string.Join(";", text2, data[key]);
					data[key] = value;
				}
			}
			// The whole map is replaced by data, so previously stored keys missing from data are
			// dropped. Writing the entity changes the document, so it needs an open transaction.
			entity.Set(field, data);
			element.SetEntity(entity);
		}
		/// <summary>
		/// Formats a point as "X;Y;Z" with default number formatting. Null gives an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string PointToString(XYZ xyz)
		{
			string result = string.Empty;
			if (xyz == null)
			{
				return result;
			}
			return $"{xyz.X};{xyz.Y};{xyz.Z}";
		}
		/// <summary>
		/// Prunes eleList in place. First, a later item whose line lies on an earlier same-type
		/// item's line (IsLineOnLine) is removed. In mode 0, grids crossing a wall's thickness
		/// segment are dropped. Each duct then removes grids, pipes and other ducts crossing its
		/// width segment, and each cable tray removes grids, pipes, ducts and other trays crossing
		/// its own. Every loop iterates a ToList snapshot, so removing from eleList inside it is
		/// allowed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RemoveIntersected(IList<FilterType> eleList, XYZ basePoint, Document doc, int locateType)
		{
			if (eleList == null)
			{
				return;
			}
			IList<FilterType> list = eleList.Where((FilterType x) => x.Type == OperatorType.Grid).ToList();
			IList<FilterType> list2 = eleList.Where((FilterType x) => x.Type == OperatorType.Pipe).ToList();
			IList<FilterType> list3 = eleList.Where((FilterType x) => x.Type == OperatorType.Wall).ToList();
			IList<FilterType> list4 = eleList.Where((FilterType x) => x.Type == OperatorType.Duct).ToList();
			IList<FilterType> list5 = eleList.Where((FilterType x) => x.Type == OperatorType.CableTray).ToList();
			IList<FilterType> list6 = new List<FilterType>();
			double width = 0.0;
			int num;
			int num2;
			FilterType pipeType;
			// For each type, duplicates are collected once in list6 and then removed by reference.
			// list6 is cleared and reused for the next type.
			if (list2.Count > 1)
			{
				for (num = 0; num < list2.Count; num++)
				{
					for (num2 = num + 1; num2 < list2.Count; num2++)
					{
						if (list2[num].Line.IsLineOnLine(list2[num2].Line.Line) && !list6.Contains(list2[num2]))
						{
							list6.Add(list2[num2]);
						}
					}
				}
				foreach (FilterType pipeDuplicate in list6)
				{
					pipeType = pipeDuplicate;
					eleList.Remove(eleList.FirstOrDefault((FilterType x) => x == pipeType));
				}
			}
			FilterType filterType;
			if (list.Count > 1)
			{
				list6.Clear();
				for (num = 0; num < list.Count; num++)
				{
					for (num2 = num + 1; num2 < list.Count; num2++)
					{
						if (list[num].Line.IsLineOnLine(list[num2].Line.Line) && !list6.Contains(list[num2]))
						{
							list6.Add(list[num2]);
						}
					}
				}
				foreach (FilterType item in list6)
				{
					filterType = item;
					eleList.Remove(eleList.FirstOrDefault((FilterType x) => x == filterType));
				}
			}
			FilterType filterType2;
			if (list3.Count > 1)
			{
				list6.Clear();
				for (num = 0; num < list3.Count; num++)
				{
					for (num2 = num + 1; num2 < list3.Count; num2++)
					{
						if (list3[num].Line.IsLineOnLine(list3[num2].Line.Line) && !list6.Contains(list3[num2]))
						{
							list6.Add(list3[num2]);
						}
					}
				}
				foreach (FilterType item2 in list6)
				{
					filterType2 = item2;
					eleList.Remove(eleList.FirstOrDefault((FilterType x) => x == filterType2));
				}
			}
			FilterType filterType3;
			if (list4.Count > 1)
			{
				list6.Clear();
				for (num = 0; num < list4.Count; num++)
				{
					for (num2 = num + 1; num2 < list4.Count; num2++)
					{
						if (list4[num].Line.IsLineOnLine(list4[num2].Line.Line) && !list6.Contains(list4[num2]))
						{
							list6.Add(list4[num2]);
						}
					}
				}
				foreach (FilterType item3 in list6)
				{
					filterType3 = item3;
					eleList.Remove(eleList.FirstOrDefault((FilterType x) => x == filterType3));
				}
			}
			FilterType filterType4;
			if (list5.Count > 1)
			{
				list6.Clear();
				for (num = 0; num < list5.Count; num++)
				{
					for (num2 = num + 1; num2 < list5.Count; num2++)
					{
						if (list5[num].Line.IsLineOnLine(list5[num2].Line.Line) && !list6.Contains(list5[num2]))
						{
							list6.Add(list5[num2]);
						}
					}
				}
				foreach (FilterType item4 in list6)
				{
					filterType4 = item4;
					eleList.Remove(eleList.FirstOrDefault((FilterType x) => x == filterType4));
				}
			}
			// Only mode 0 keeps both walls and grids, so only then are grids inside a wall's
			// thickness removed.
			if (locateType == 0)
			{
				foreach (FilterType item5 in eleList.Where((FilterType x) => x.Type == OperatorType.Wall).ToList())
				{
					Wall wall = item5.Element as Wall;
					width = wall.Width;
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line = item5.Line;
					XYZ midPoint = (line.StartPoint + line.EndPoint) / 2.0;
					line.MakeUnBound();
					XYZ project = line.GetProject(basePoint);
					XYZ xyz = project.Subtract(basePoint).Normalize();
					// The cross segment runs through the midpoint of the wall's line, spanning its
					// thickness along the basePoint-to-line direction.
					JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineExtend = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(midPoint.Add(width / 2.0 * -xyz), midPoint.Add(width / 2.0 * xyz));
					foreach (FilterType gridItem in eleList.Where((FilterType x) => x.Type == OperatorType.Grid).ToList())
					{
						if (lineExtend.IntersectionPoint(gridItem.Line.Line) != null)
						{
							eleList.Remove(eleList.FirstOrDefault((FilterType x) => x.Element == gridItem.Element));
						}
					}
				}
			}
			FilterType filterType5;
			// Duct width segment example: centreline along Y at x = 2 from y = 0 to 10, width 1,
			// basePoint at the origin. The segment runs from (1.5,5) to (2.5,5). A pipe along Y at
			// x = 2.2 meets it and is removed.
			foreach (FilterType item6 in eleList.Where((FilterType x) => x.Type == OperatorType.Duct).ToList())
			{
				Duct duct = item6.Element as Duct;
				width = RevitToolsHelp.getDiameterOrWitdh(duct);
				JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line2 = item6.Line;
				XYZ midPoint2 = (line2.StartPoint + line2.EndPoint) / 2.0;
				line2.MakeUnBound();
				XYZ project2 = line2.GetProject(basePoint);
				XYZ normalize = project2.Subtract(basePoint).Normalize();
				XYZ xyz2 = midPoint2.Add(width / 2.0 * -normalize);
				XYZ endPoint = midPoint2.Add(width / 2.0 * normalize);
				JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineExtend2 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(xyz2, endPoint);
				foreach (FilterType gridItem2 in eleList.Where((FilterType x) => x.Type == OperatorType.Grid).ToList())
				{
					if (lineExtend2.IntersectionPoint(gridItem2.Line.Line) != null)
					{
						eleList.Remove(eleList.FirstOrDefault((FilterType x) => x.Element == gridItem2.Element));
					}
				}
				FilterType pipeItem;
				foreach (FilterType item7 in eleList.Where((FilterType x) => x.Type == OperatorType.Pipe).ToList())
				{
					pipeItem = item7;
					if (lineExtend2.IntersectionPoint(pipeItem.Line.Line) != null)
					{
						eleList.Remove(eleList.FirstOrDefault((FilterType x) => x.Element == pipeItem.Element));
					}
				}
				FilterType ductItem;
				// Other ducts are tested, but the current duct is excluded by element, so a duct
				// never removes itself.
				foreach (FilterType item8 in eleList.Where((FilterType x) => x.Type == OperatorType.Duct && x.Element != item6.Element).ToList())
				{
					ductItem = item8;
					if (lineExtend2.IntersectionPoint(ductItem.Line.Line) != null)
					{
						eleList.Remove(eleList.FirstOrDefault((FilterType x) => x.Element == ductItem.Element));
					}
				}
			}
			FilterType pipeItem2;
			// Cable trays are processed after ducts, so they see the list already pruned by them.
			foreach (FilterType item9 in eleList.Where((FilterType x) => x.Type == OperatorType.CableTray).ToList())
			{
				CableTray cableTray = item9.Element as CableTray;
				width = cableTray.Width;
				JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line3 = item9.Line;
				XYZ midPoint3 = (line3.StartPoint + line3.EndPoint) / 2.0;
				line3.MakeUnBound();
				XYZ project3 = line3.GetProject(basePoint);
				XYZ normalize2 = project3.Subtract(basePoint).Normalize();
				XYZ xyz3 = midPoint3.Add(width / 2.0 * -normalize2);
				XYZ endPoint2 = midPoint3.Add(width / 2.0 * normalize2);
				JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineExtend3 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(xyz3, endPoint2);
				foreach (FilterType gridItem3 in eleList.Where((FilterType x) => x.Type == OperatorType.Grid).ToList())
				{
					if (lineExtend3.IntersectionPoint(gridItem3.Line.Line) != null)
					{
						eleList.Remove(eleList.FirstOrDefault((FilterType x) => x.Element == gridItem3.Element));
					}
				}
				foreach (FilterType item10 in eleList.Where((FilterType x) => x.Type == OperatorType.Pipe).ToList())
				{
					pipeItem2 = item10;
					if (lineExtend3.IntersectionPoint(pipeItem2.Line.Line) != null)
					{
						eleList.Remove(eleList.FirstOrDefault((FilterType x) => x.Element == pipeItem2.Element));
					}
				}
				foreach (FilterType item11 in eleList.Where((FilterType x) => x.Type == OperatorType.Duct).ToList())
				{
					filterType5 = item11;
					if (lineExtend3.IntersectionPoint(filterType5.Line.Line) != null)
					{
						eleList.Remove(eleList.FirstOrDefault((FilterType x) => x.Element == filterType5.Element));
					}
				}
				foreach (FilterType cabTrayItem in eleList.Where((FilterType x) => x.Type == OperatorType.CableTray && x.Element != item9.Element).ToList())
				{
					if (lineExtend3.IntersectionPoint(cabTrayItem.Line.Line) != null)
					{
						eleList.Remove(eleList.FirstOrDefault((FilterType x) => x.Element == cabTrayItem.Element));
					}
				}
			}
		}
	}
}
