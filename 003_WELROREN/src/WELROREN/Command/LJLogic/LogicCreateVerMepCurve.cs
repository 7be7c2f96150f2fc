/*
 * Places vertical MEP risers (ducts, pipes, cable trays or conduits) at points the user picks in
 * the active Revit view, with types, sizes and offsets read from a modeless FormRiserMepCurve.
 * Excute holds one TransactionGroup open across a loop of picks. Each pick goes through SnapOneXyz
 * and then to the creator chosen by the form's selection type, and each creator runs in its own
 * Transaction inside that group. OffsZxyz turns the picked point into the bottom and top points
 * that all four creators use. The type lookups match by name and fall back to the first type of
 * that class in the document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TelviNex;
using WELROREN.Command.FormCmd;
using WELROREN.Units;
using WindowHandle = WELROREN.Units.WindowHandle;
using JalleNia.CloudFamily.RevitAPI2016;
using MepCurveHelp = JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WELROREN.Command.LJLogic
{
	public class LogicCreateVerMepCurve
	{
		/// <summary>
		/// Set once in the constructor from the active UI document, so every method works on the
		/// document that was active when the command started.
		/// </summary>
		UIApplication uiApplication;
		Autodesk.Revit.DB.Document doc;
		Autodesk.Revit.UI.Selection.Selection sel;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LogicCreateVerMepCurve(ExternalCommandData commandData)
		{
			uiApplication = commandData.Application;
			doc = uiApplication.ActiveUIDocument.Document;
			sel = uiApplication.ActiveUIDocument.Selection;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Excute(WindowHandle wndRevit)
		{
			Reference rec = null;
			TransactionGroup tg = new TransactionGroup(doc);
			FormRiserMepCurve form = new FormRiserMepCurve(uiApplication);
			form.Show(wndRevit);
			// The group starts after the form is shown and wraps every riser transaction, so
			// status 2 can discard the whole session at once.
			tg.Start();
			while (true)
			{
				// Clears the selection at the start of every round, including rounds reached
				// through continue.
				sel.SetElementIds(new List<ElementId>());
				try
				{
					XYZ pt = XYZ.Zero;
					List<DetailCurve> details = new List<DetailCurve>();
					// Round sections pass the size as a width and 0 as the height; other sections
					// pass both. A 400 mm size becomes 400 / 304.8 ≈ 1.312 ft, the internal unit.
					FormCmd.formType cff = form.GetFormType();
					bool snapXyz = false;
					if (cff.strCurveOrRect.Equals("圆形"))
					{
						snapXyz = SnapOneXyz(false, cff.dimmer / 304.8, 0, ref form, out pt);
					}
					else
					{
						snapXyz = SnapOneXyz(true, cff.dimmer / 304.8, cff.height / 304.8, ref form, out pt);
					}

					if (snapXyz)
					{
						// Read again after the pick because the form stays open, and its values
						// can change while the user is picking.
						cff = form.GetFormType();
						// Each string selects one creator. A failure inside a creator rolls back
						// only that creator's transaction and the loop goes on.
						if (cff.strSelecttype.Equals("风管"))
						{
							CreateVerDuct(pt, cff);
						}
						if (cff.strSelecttype.Equals("管道"))
						{
							DrawRiserPipe(pt, cff, "");
						}
						if (cff.strSelecttype.Equals("桥架"))
						{
							DrawRiserCableTray(pt, cff);
						}
						if (cff.strSelecttype.Equals("线管"))
						{
							CreateOneConduit(pt, cff);
						}
					}
					else
					{
						// Status 0 commits the group and closes the form, then reaches the final
						// return because status is still 0. Status 1 undoes one step and picks
						// again. Status 2 discards everything since the group started and restarts
						// it. Status 3 picks again. Any other value ends the loop.
						if (form.status == 0)
						{
							tg.Commit();
							form.Close();
						}
						if (form.status == 1)
						{
							form.status = 0;
							UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(true, 1);
							continue;
						}
						if (form.status == 2)
						{
							tg.RollBack();
							tg.Start();
							form.status = 0;
							continue;
						}
						if (form.status == 3)
						{
							continue;
						}
						return;
					}
				}
				catch (Autodesk.Revit.Exceptions.OperationCanceledException)
				{
					// The same status handling applies when the pick is cancelled, except that
					// status 3 is also reset to 0 here.
					if (form.status == 0)
					{
						tg.Commit();
						form.Close();
					}
					if (form.status == 1)
					{
						form.status = 0;
						UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(true, 1);
						continue;
					}
					if (form.status == 2)
					{
						tg.RollBack();
						tg.Start();
						form.status = 0;
						continue;
					}
					if (form.status == 3)
					{
						form.status = 0;
						continue;
					}
					return;
				}
				catch (Exception)
				{
					// Any other exception ends the command without committing or rolling back the
					// group.
					return;
				}
			}
		}

		/// <summary>
		/// Returns the bottom and top points of the riser. offType 0 moves the point by half of
		/// offsetWidth along +X and half of offsetHeight along +Y. Type 1 moves it by the full
		/// amounts along −X and +Y, and type 2 along +X and −Y. Any other offType keeps the picked
		/// XY.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		List<XYZ> OffsZxyz(XYZ pt , FormCmd.formType ff)
		{
			XYZ xyz = pt;
			if (ff.offType == 0)
			{
				xyz = pt + XYZ.BasisX * ff.offsetWidth / 2;
				xyz = xyz + XYZ.BasisY * ff.offsetHeight / 2;
			}
			if (ff.offType == 1)
			{
				xyz = pt - XYZ.BasisX * ff.offsetWidth;
				xyz = xyz + XYZ.BasisY * ff.offsetHeight;
			}
			if (ff.offType == 2)
			{
				xyz = pt + XYZ.BasisX * ff.offsetWidth;
				xyz = xyz - XYZ.BasisY * ff.offsetHeight;
			}
			// The angle shifts both points by the same X amount, so the riser moves sideways and
			// stays vertical. With offsets 0 and 3 and an angle whose tangent is 1, the shift is 3
			// along +X for types 0 and 2 and along −X for type 1.
			if (ff.angle != 0)
			{
				double vang = JalleNia.CloudFamily.Utils.CommonHelp.AngleToHd(ff.angle);
				double lenth = ff.level2Offsset - ff.level1Offset;
				lenth = lenth * Math.Tan(vang);
				if(ff.offType == 0)
				{
					xyz = xyz + XYZ.BasisX * lenth;
				}
				if (ff.offType == 1)
				{
					xyz = xyz - XYZ.BasisX * lenth;
				}
				if (ff.offType == 2)
				{
					xyz = xyz + XYZ.BasisX * lenth;
				}

            }

			// When no level is selected, both offsets are measured from the elevation of the
			// active view's level; otherwise they are used as absolute Z values.
			double h = 0;
			if (!ff.IsSelectLevel) h = doc.ActiveView.GenLevel.Elevation;
			XYZ xyz1 = CommonHelp.SetZValue(xyz, ff.level1Offset + h);
			XYZ xyz2 = CommonHelp.SetZValue(xyz, ff.level2Offsset + h);
			return new List<XYZ>() { xyz1, xyz2};
        }

		/// <summary>
		/// Builds a horizontal template duct, copies it onto the vertical line, then deletes the
		/// template. Any failure, including a missing level or type, rolls all of this back.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void CreateVerDuct(XYZ pt, FormCmd.formType cff)
		{
			Transaction trans = new Transaction(doc, "");
			try
			{
				trans.Start();
				Autodesk.Revit.DB.Mechanical.Duct dact = CreateDuctStruct(doc, cff, cff.level2Offsset);
                List<XYZ> listxyz = OffsZxyz(pt, cff);
				DrawDuctVer(listxyz[0], listxyz[1], dact, cff);
				doc.Delete(dact.Id);
				trans.Commit();
			}
			catch (Exception)
			{
				trans.RollBack();
			}
		}

		/// <summary>
		/// Creates a horizontal duct with the chosen level, system type and duct type, then sizes
		/// it, so that NewDuct can copy it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Autodesk.Revit.DB.Mechanical.Duct CreateDuctStruct(Autodesk.Revit.DB.Document doc, FormCmd.formType cs, double offset)
		{
			ElementId bLId = ElementId.InvalidElementId;
			ElementId ductTypeId = bLId;
			ElementId mEPSystemId = bLId;
			ElementId levelId = bLId;
			ElementClassFilter lfilter = new ElementClassFilter(typeof(Level));
			FilteredElementCollector cEs = new FilteredElementCollector(doc);
			cEs = cEs.WherePasses(lfilter);
			if (cs.IsSelectLevel)
			{
				FilteredElementCollector lcol = new FilteredElementCollector(doc);
				ICollection<Autodesk.Revit.DB.Element> arrLevels = lcol.OfClass(typeof(Level)).ToElements().ToList();
				// No break here, so when several levels share the name, the last one in the
				// collector is used.
				foreach (Autodesk.Revit.DB.Element item in arrLevels)
				{
					if (item != null)
					{
						if (item.Name == cs.level1)
						{
							levelId = item.Id;
						}
					}
				}
			}
			else
			{
				levelId = doc.ActiveView.GenLevel.Id;
			}

			// Thrown when the named level is absent or the active view has no level.
			// CreateVerDuct's catch rolls the transaction back.
			if (levelId == ElementId.InvalidElementId) throw new Exception("没找到可用的标高");
			//获取所有系统类型
			ElementClassFilter sysFilter = new ElementClassFilter(typeof(MEPSystemType));
			FilteredElementCollector sysCEs = new FilteredElementCollector(doc);
			sysCEs = sysCEs.WherePasses(sysFilter);
			List<MEPSystemType> allSysTypes = new List<MEPSystemType>();
			foreach (MEPSystemType item in sysCEs)
			{
				string name = item.Name;
				if (item.Name.Contains(" "))
				{
					name = item.Name.Substring(0, item.Name.IndexOf(' '));
					// The name used for matching is cut at the first space, so "A B" is compared
					// as "A". The system type in the document keeps its own name.
				}
				if (name.Equals(cs.strType))
				{
					mEPSystemId = item.Id;
					break;
				}
			}
			// Falls back to the first system type of any kind. First() throws when the document
			// has none.
			if (mEPSystemId == ElementId.InvalidElementId)
			{
				mEPSystemId = sysCEs.First().Id;
			}
			//获取所有风管类型
			ElementClassFilter ductfilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Mechanical.DuctType));
			FilteredElementCollector ductcls = new FilteredElementCollector(doc);
			ductcls = ductcls.WherePasses(ductfilter);
			foreach (Autodesk.Revit.DB.Mechanical.DuctType item in ductcls)
			{
				string name = item.FamilyName;
				if (name.Contains(cs.strCurveOrRect))
				{
					ductTypeId = item.Id;
					break;
				}
			}
			// InvalidElementId has IntegerValue −1, so this means no duct type family name
			// contained the section string.
			if (ductTypeId.IntegerValue == -1)
			{
				ductTypeId = ductcls.First().Id;
			}
			// A placeholder 100 ft along X from the origin; only its settings matter, because the
			// copy gets a new location.
			Autodesk.Revit.DB.Mechanical.Duct dcur 
				= Autodesk.Revit.DB.Mechanical.Duct.Create(doc, mEPSystemId, ductTypeId, levelId, new XYZ(0, 0, 0), new XYZ(100,0, 0));
			//尺寸赋值凑数
			foreach (Autodesk.Revit.DB.Parameter act in dcur.Parameters)
			{
				// Parameters are matched by display name in Chinese or English, and only writable
				// ones are set. The Height parameter takes dimmer and Width takes the height
				// field, the same pairing DrawDuctVer uses.
				if ((act.Definition.Name == "高度" || act.Definition.Name == "Height") && !act.IsReadOnly)
				{
					double hit = act.AsDouble();
					hit = cs.dimmer / 304.8;
					act.Set(hit);
				}

				if ((act.Definition.Name == "宽度" || act.Definition.Name == "Width") && !act.IsReadOnly)
				{
					double wdit = act.AsDouble();
					wdit = cs.height / 304.8;
					act.Set(wdit);
				}

				if ((act.Definition.Name == "直径" || act.Definition.Name == "Diameter") && !act.IsReadOnly)
				{
					double diam = act.AsDouble();
					diam = cs.dimmer / 304.8;
					act.Set(diam);
				}
				if ((act.Definition.Name == "偏移" || act.Definition.Name == "Offset" || act.Definition.Name == "起点偏移") && !act.IsReadOnly)
				{
					double offset2 = act.AsDouble();
					act.Set(0);
				}

				if ((act.Definition.Name == "水平对正" || act.Definition.Name == "Justification") && !act.IsReadOnly)
				{
					act.Set(0);
                }

				if ((act.Definition.Name == "垂直偏移" || act.Definition.Name == "横截面偏移") && !act.IsReadOnly)
				{
					act.Set(0);
				}
			}
			// Makes this duct type the document's default for new ducts.
			doc.SetDefaultElementTypeId(ElementTypeGroup.DuctType, ductTypeId);
			return dcur;
		}

		/// <summary>
		/// Gets or creates the mechanical system type, copies the template onto start–end, then
		/// sets the section size and system again on the copy. If the copy is null, nothing is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawDuctVer(XYZ start, XYZ end, Autodesk.Revit.DB.Mechanical.Duct ductOld, FormCmd.formType ductInfo)
		{
			Autodesk.Revit.DB.Mechanical.MechanicalSystemType mecSysTpye = Get_DuctSystemType(ductInfo.strType);
			Autodesk.Revit.DB.Mechanical.Duct newduc = null;
			newduc = NewDuct(ductOld, start, end);
			if (newduc != null)
			{
				if (ductInfo.strCurveOrRect == "圆形")
				{
					Autodesk.Revit.DB.Parameter diameter = newduc.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
					diameter.Set(ductInfo.dimmer / 304.8);
				}
				else
				{
					Autodesk.Revit.DB.Parameter height = newduc.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
					Autodesk.Revit.DB.Parameter width = newduc.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);

					height.Set(ductInfo.dimmer / 304.8);
					width.Set(ductInfo.height / 304.8);
				}

				Autodesk.Revit.DB.Parameter mecPar = newduc.GetParameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
				mecPar.Set(mecSysTpye.Id);
			}
		}

		/// <summary>
		/// Copies the source duct in place, moves the copy onto the start–end line, and returns it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Autodesk.Revit.DB.Mechanical.Duct NewDuct(Autodesk.Revit.DB.Mechanical.Duct sourceDuct, Autodesk.Revit.DB.XYZ startXYZ, Autodesk.Revit.DB.XYZ endXYZ) //复制创建新的管道
		{
			Autodesk.Revit.DB.Mechanical.Duct dxf = null;
			if (!(sourceDuct == null ) && startXYZ != null && endXYZ != null)
			{
				Document doc = sourceDuct.Document;
				ICollection<ElementId> newIds = ElementTransformUtils.CopyElement(doc, sourceDuct.Id, new XYZ(0, 0, 0));
				// Each copied id overwrites dxf, so the result is the last copied element, or null
				// if that element is not a Duct.
				foreach (ElementId id in newIds)
				{
					dxf = doc.GetElement(id) as Autodesk.Revit.DB.Mechanical.Duct;
				}

				doc.Regenerate();
				if (dxf != null)
				{
					MepCurveHelp.LineExtend lineExtendFour = new MepCurveHelp.LineExtend(startXYZ, endXYZ);
					Line oldline = lineExtendFour.Line;

					Autodesk.Revit.DB.MEPCurve location = dxf;
					Autodesk.Revit.DB.LocationCurve lp = location.Location as Autodesk.Revit.DB.LocationCurve;
					// Setting LocationCurve.Curve replaces the copy's geometry, which turns the
					// horizontal template into the vertical riser.
					lp.Curve = oldline;
				}
				doc.Regenerate();

				// The two moves cancel out. The duct stays on the new line, but Revit processes a
				// move of the element.
				ElementTransformUtils.MoveElement(doc, dxf.Id, new XYZ(0.001, 0.001, 0.001));
				ElementTransformUtils.MoveElement(doc, dxf.Id, -1 * new XYZ(0.001, 0.001, 0.001));
			}
			return dxf;
		}

		/// <summary>
		/// Returns the first element with exactly this name, otherwise the first element of the
		/// collection, or null only when the collection is empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Element GetSameNameElement(ICollection<Element> collection, string name)
		{	//获取名称一致的元素
			Element item1 = null;
			foreach (Element item in collection)
			{
				if (item != null)
				{
					if (item.Name == name)
					{
						item1 = item;
						break;
					}
				}
			}
			if (item1 == null && collection.Count > 0) return collection.First();
			return item1;
		}

		/// <summary>
		/// Because GetSameNameElement falls back to the first element, a new type is created only
		/// when the document has no MechanicalSystemType at all.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Autodesk.Revit.DB.Mechanical.MechanicalSystemType Get_DuctSystemType(string ductSystemTypeName)
		{
			//获取通风系统名称一致的元素
			List<Element> elements = GetElementByClass(typeof(Autodesk.Revit.DB.Mechanical.MechanicalSystemType), doc);
			Autodesk.Revit.DB.Mechanical.MechanicalSystemType mECSys = GetSameNameElement(elements, ductSystemTypeName) as Autodesk.Revit.DB.Mechanical.MechanicalSystemType;

			if (mECSys == null)
			{
				// Enum.Parse ignores case but throws for a name that is not an
				// MEPSystemClassification member. The caller's catch then rolls back the duct.
				Autodesk.Revit.DB.MEPSystemClassification classification = (Autodesk.Revit.DB.MEPSystemClassification)Enum.Parse(typeof(Autodesk.Revit.DB.MEPSystemClassification), GetDuctSystemTypeUS(ductSystemTypeName), true);
				Autodesk.Revit.DB.Mechanical.MechanicalSystemType ms = Autodesk.Revit.DB.Mechanical.MechanicalSystemType.Create(doc, classification, ductSystemTypeName);
				ms.get_Parameter(BuiltInParameter.RBS_SYSTEM_ABBREVIATION_PARAM).Set("TG");
				mECSys = ms;
			}
			return mECSys;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<Element> GetElementByClass(Type type, Autodesk.Revit.DB.Document doc)
		{
			FilteredElementCollector eles = new FilteredElementCollector(doc);
			return eles.OfClass(type).ToElements().ToList();
		}

		/// <summary>
		/// Maps the Chinese labels and the English names to MEPSystemClassification member names.
		/// "回风排风" maps to OtherAir.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDuctSystemTypeUS(string enumName)
		{
			string res = "";
			string value = enumName;
			switch (value)
			{
				case "通风送风":
					res = "SupplyAir";
					break;
				case "SupplyAir":
					res = "SupplyAir";
					break;
				case "通风回风":
					res = "ReturnAir";
					break;
				case "ReturnAir":
					res = "ReturnAir";
					break;
				case "新风风系统":
					res = "OutsideAir";
					break;
				case "OutsideAir":
					res = "OutsideAir";
					break;
				case "回风排风":
					res = "OtherAir";
					break;
				default:
					// Unlisted names pass through unchanged, so they must already be enum member
					// names for the parse to succeed.
					res = enumName;
					break;
			}

			return res;
		}

		/// <summary>
		/// 截取点
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool SnapOneXyz(bool dispose,double wid,double height, ref FormRiserMepCurve form, out XYZ pt1)
		{   //只有在该函数均无法捕捉点，且用户按下ESC的情况下才会关闭窗口
			List<DetailCurve> details = new List<DetailCurve>();
            // The view is checked before the jig is created. An OperationCanceledException from
            // the pick goes up to Excute's handler.
            UIDocument uidoc = uiApplication.ActiveUIDocument;
            ViewAssist.ViewValidating(uidoc.Document, uidoc.ActiveView);
            TelviNex.XJigHelp jigHelp = new TelviNex.XJigHelp(uidoc);
			// Rectangular sections send the full width and height to the jig; round sections send
			// half the width and 0.
			if(dispose) pt1 = jigHelp.PickStartPoint(wid, height , "选择安装位置...");
			else pt1 = jigHelp.PickStartPoint(wid / 2, 0, "选择安装位置...");
			// A null point means no location was picked, and Excute then reads the form status.
			if (pt1 == null)
			{
				jigHelp.Dispose();
				return false;
			}
			// When the jig records an end point, that point replaces the start point as the riser
			// location.
			if (jigHelp.EndPoint != null) pt1 = jigHelp.EndPoint;
			jigHelp.Dispose();
			return true;
		}

		/// <summary>
		/// Creates one vertical pipe at the active view's level with the named pipe and piping
		/// system types, and writes the label into the Mark parameter. Excute passes an empty
		/// label.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawRiserPipe(XYZ pt, FormCmd.formType pipeInfo, string lable)
		{
			Transaction trans = new Transaction(doc, "");
			try
			{
				trans.Start();
				List<XYZ> listxyz = OffsZxyz(pt, pipeInfo);
				PipeType pipeType = Get_PipeType(doc,pipeInfo.strType);
				PipingSystemType pst = Get_PipingSystemType(doc , pipeInfo.strSystemType);
				Autodesk.Revit.DB.Level level = doc.ActiveView.GenLevel;
				// Here dimmer is passed without the 304.8 division that the other creators apply.
				Pipe pipe = JalleNia.CloudFamily.RevitAPI2016.RevitVersionExtension.CreatPipe(doc, pst, pipeType, level, listxyz[0], listxyz[1], pipeInfo.dimmer);
				Parameter par = pipe.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
				par.Set(lable);
				// A tiny move and its exact reverse, as in NewDuct, before regenerating and
				// committing.
				ElementTransformUtils.MoveElement(pipe.Document, pipe.Id, new XYZ(0.00001, 0.00001, 0.00001));
				ElementTransformUtils.MoveElement(pipe.Document, pipe.Id, -1 * new XYZ(0.00001, 0.00001, 0.00001));
				doc.Regenerate();
				trans.Commit();
		}
			catch
			{
				// Any failure, such as a document with no pipe type, silently discards this pipe
				// only.
				trans.RollBack();
			}
    }
		/// <summary>
		/// Returns the named pipe type, or the first pipe type, or null when the document has none.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Autodesk.Revit.DB.Plumbing.PipeType Get_PipeType(Autodesk.Revit.DB.Document doc, string strType)
		{
			ICollection<Element> elements = GetElementByClass(typeof(Autodesk.Revit.DB.Plumbing.PipeType), doc);
			Autodesk.Revit.DB.Plumbing.PipeType pipe = GetSameNameElement(elements, strType) as Autodesk.Revit.DB.Plumbing.PipeType;
			return pipe;
		} 
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Autodesk.Revit.DB.Plumbing.PipingSystemType Get_PipingSystemType(Autodesk.Revit.DB.Document doc, string strType)
		{
			ICollection<Element> elements = GetElementByClass(typeof(Autodesk.Revit.DB.Plumbing.PipingSystemType), doc);
			Autodesk.Revit.DB.Plumbing.PipingSystemType pipe = GetSameNameElement(elements, strType) as Autodesk.Revit.DB.Plumbing.PipingSystemType;
			return pipe;
		}
		/// <summary>
		/// Creates one cable tray between the two riser points at the active view's level, using
		/// the named tray type or the first one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawRiserCableTray(XYZ pt, FormCmd.formType cableInfo)
		{
			Transaction trans = new Transaction(doc, "");
			try
			{
				trans.Start();
				List<XYZ> listxyz = OffsZxyz(pt, cableInfo);
				ICollection<Element> eles = GetElementByClass(typeof(Autodesk.Revit.DB.Electrical.CableTrayType), doc);
				Autodesk.Revit.DB.Electrical.CableTrayType cableType = GetSameNameElement(eles, cableInfo.strType) as Autodesk.Revit.DB.Electrical.CableTrayType;
				Autodesk.Revit.DB.Electrical.CableTray cableTray = Autodesk.Revit.DB.Electrical.CableTray.Create(doc, cableType.Id, listxyz[0], listxyz[1], doc.ActiveView.GenLevel.Id);
				// For trays, dimmer becomes the width and height becomes the height, and
				// strSystemType is written as the service type.
				SetCableSizeParm(cableInfo.strSystemType, cableInfo.dimmer / 304.8, cableInfo.height / 304.8, cableTray , null);
				doc.Regenerate();
				trans.Commit();
			}
			catch
			{
				trans.RollBack();
			}
		}

		/// <summary>
		/// Writes service type, width and height in feet. The start level is copied only when a
		/// target tray is given, and Excute's path passes null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void SetCableSizeParm(string systemParm , double width , double height , Autodesk.Revit.DB.Electrical.CableTray cable ,Autodesk.Revit.DB.Electrical.CableTray targetCable)
		{
			cable.get_Parameter(BuiltInParameter.RBS_CTC_SERVICE_TYPE).Set(systemParm);
			cable.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(width);
			cable.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(height);
			if(targetCable != null)
			{
				cable.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM).Set(targetCable.GetParameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsElementId());
            }
		}

		/// <summary>
		/// Creates one conduit whose type name matches strType exactly. Unlike the other lookups,
		/// there is no fallback type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void CreateOneConduit(XYZ pt , FormCmd.formType cff)
		{
			Transaction trans = new Transaction(doc, "");
			try
			{
				trans.Start();
				List<XYZ> listxyz = OffsZxyz(pt, cff);
				Autodesk.Revit.DB.Electrical.ConduitType condityType = null;
				FilteredElementCollector ele = new FilteredElementCollector(doc);
				var ca1 = ele.OfClass(typeof(Autodesk.Revit.DB.Electrical.ConduitType)).ToElements();
				foreach (Autodesk.Revit.DB.Electrical.ConduitType item in ca1)
				{
					if (item.Name == cff.strType)
					{
						condityType = item;
						break;
					}
				}

				// With no matching type, nothing is created and the transaction commits without
				// changes.
				if (condityType != null)
				{
					Autodesk.Revit.DB.Electrical.Conduit condityOne 
						= Autodesk.Revit.DB.Electrical.Conduit.Create(doc, condityType.Id, listxyz[0], listxyz[1], doc.ActiveView.GenLevel.Id);
					Parameter condityDiemer = condityOne.GetParameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM);
					// The diameter is set only when the conduit exposes that parameter.
					if (condityDiemer != null) condityDiemer.Set(cff.dimmer / 304.8);
                }
				trans.Commit();
			}
			catch
			{
				trans.RollBack();
			}
		}
	}
}
