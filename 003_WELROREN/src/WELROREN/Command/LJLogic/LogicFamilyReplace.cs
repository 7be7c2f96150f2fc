/*
 * Replaces family instances picked in the active view with the type of a first-picked template
 * instance. Excute opens one transaction, picks the template, then loops on FormFamilyReplace:
 * selectIndex 0 replaces only the next picked instance, and any other value replaces every
 * instance that GetFamilyInstanceAccordFi finds sharing that picked instance's type and family
 * name. Each round runs in its own SubTransaction, so a failed round is undone while earlier
 * rounds remain. FamilyInstanceReplaces deletes a target and places the template's type at the
 * target's point; FamilyInstanceReplace is a variant that first tries assigning the type in place.
 */
using System;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using WELROREN.Command.FormCmd;
using System.Windows.Forms;
using View = Autodesk.Revit.DB.View;

namespace WELROREN.Command.LJLogic {
    public class LogicFamilyReplace {
        private UIApplication uiapp;

        private Document doc;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LogicFamilyReplace(UIApplication m_uiApp) {
            RuntimeSupport.RuntimeInitializer.Initialize();

            uiapp = m_uiApp;
            doc = uiapp.ActiveUIDocument.Document;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Excute() {
            UIDocument uiDoc = uiapp.ActiveUIDocument;
            View view = doc.ActiveView;
            Transaction transaction = new Transaction(doc, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9762));
            try {
                transaction.Start();
                ISelectionFilter selectionFilter = new JalleNia.CloudFamily.Utils.FilterElement.FamilyInstanceFilter();
                Selection selection = uiDoc.Selection;
                Reference reference = selection.PickObject(ObjectType.Element, selectionFilter, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9772));
                Element element = doc.GetElement(reference);
                // The first pick is the template: its type, and whether it needs a host, apply to
                // every target picked later.
                FamilyInstance familyInstance = element as FamilyInstance;
                // Each pass shows a fresh dialog; a pick cancelled inside a pass throws into the
                // inner catch, so the loop goes on and the dialog appears again.
                while (true) {
                    FormFamilyReplace formFamilyReplace = new FormFamilyReplace();
                    if (formFamilyReplace.ShowDialog() == DialogResult.OK) {
                        SubTransaction subTransaction = new SubTransaction(doc);
                        try {
                            if (formFamilyReplace.selectIndex == 0) {
                                Reference reference2 = selection.PickObject(ObjectType.Element, selectionFilter, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9800));
                                Element element2 = doc.GetElement(reference2);
                                FamilyInstance newFamilyInstance = element2 as FamilyInstance;
                                // A hosted template cannot go where the target has no host,
                                // because FamilyInstanceReplaces places hosted types only on the
                                // old host and would delete the target without placing anything;
                                // in single mode this also ends the loop.
                                if (newFamilyInstance.Host == null && familyInstance.Host != null) {
                                    System.Windows.MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9822));
                                    break;
                                } else {
                                    subTransaction.Start();
                                    // Argument order matters: the picked target is the old
                                    // instance to remove, and the template supplies the new type.
                                    FamilyInstanceReplaces(doc, newFamilyInstance, familyInstance, true);
                                    subTransaction.Commit();
                                }
                            } else {
                                Reference reference3 = selection.PickObject(ObjectType.Element, selectionFilter, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9800));
                                Element element3 = doc.GetElement(reference3);
                                FamilyInstance fi = element3 as FamilyInstance;
                                // Same host guard as single mode, but here the loop continues and
                                // the dialog reappears.
                                if (fi.Host == null && familyInstance.Host != null) {
                                    System.Windows.MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9822));
                                } else {
                                    // Collected before the SubTransaction starts; the list also
                                    // contains the picked instance itself.
                                    List<FamilyInstance> familyInstanceAccordFi = GetFamilyInstanceAccordFi(doc, fi);
                                    subTransaction.Start();
                                    foreach (FamilyInstance newFamilyInstance2 in familyInstanceAccordFi) {
                                        FamilyInstance item = newFamilyInstance2;
                                        FamilyInstanceReplaces(doc, item, familyInstance, true);
                                    }
                                    subTransaction.Commit();
                                }
                            }
                        }
                        catch (Exception) {
                            // RollBack undoes only the replacement that failed; earlier ones stay
                            // in the open transaction.
                            if ( subTransaction.GetStatus() == TransactionStatus.Started )
                                subTransaction.RollBack();
                        }
                    } else {
                        break;
                    }
                }
                // Reached once the dialog is closed without OK or single mode stops at the host
                // guard; every committed SubTransaction becomes permanent here.
                if (transaction.GetStatus() == TransactionStatus.Started)
                    transaction.Commit();
            }
            catch {
                // Cancelling the template pick lands here and discards the whole transaction.
                if (transaction.GetStatus() == TransactionStatus.Started)
                    transaction.RollBack();
            }
        }

        /// <summary>
        /// Scans every family instance in the document and keeps those whose type name and family
        /// name both equal fiSymbol's, comparing names as strings rather than ids; picking an
        /// instance of type B in family A returns every A/B instance, the picked one included.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<FamilyInstance> GetFamilyInstanceAccordFi(Document document, FamilyInstance fiSymbol) {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document);
            ICollection<Element> collection = filteredElementCollector.OfClass(typeof(FamilyInstance)).ToElements();
            List<FamilyInstance> list = new List<FamilyInstance>();
            foreach (Element element in collection) {
                if (element != null && element is FamilyInstance) {
                    FamilyInstance familyInstance = element as FamilyInstance;
                    if (familyInstance.Symbol.Name == fiSymbol.Symbol.Name && familyInstance.Symbol.Family.Name == fiSymbol.Symbol.Family.Name) {
                        list.Add(familyInstance);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Puts newFamilyInstance's type where oldFamilyInstance stands. When both families share a
        /// category it first tries assigning the type in place, which keeps the instance; if that
        /// throws, or the categories differ, it deletes the old instance and creates a new one at
        /// the old point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FamilyInstanceReplace(Document doc, FamilyInstance oldFamilyInstance, FamilyInstance newFamilyInstance) {
            // Host and point are read up front because the old instance may be deleted below and
            // can no longer be queried afterwards.
            Element element = null;
            if (oldFamilyInstance.Host != null) {
                element = oldFamilyInstance.Host;
            }

            XYZ point = ((oldFamilyInstance.Location as LocationPoint).Point);
            if (oldFamilyInstance.Symbol.Family.Category == newFamilyInstance.Symbol.Family.Category) {
                try {
                    oldFamilyInstance.Symbol = newFamilyInstance.Symbol;
                }
                catch {
                    doc.Delete(oldFamilyInstance.Id);
                    // Revit only places activated types, so the type is activated before creation.
                    if (!newFamilyInstance.Symbol.IsActive) {
                        newFamilyInstance.Symbol.Activate();
                    }

                    // Unhosted view-specific types are placed in the active view; other unhosted
                    // types become non-structural model instances.
                    if (newFamilyInstance.Host == null) {
                        if (newFamilyInstance.ViewSpecific) {
                            doc.Create.NewFamilyInstance(point, newFamilyInstance.Symbol, doc.ActiveView);
                        }
                        else {
                            doc.Create.NewFamilyInstance(point, newFamilyInstance.Symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        }
                    }
                    else {
                        // When the new type needs a host but the old instance had none, nothing is
                        // created and the old instance stays deleted.
                        if (element != null) {
                            doc.Create.NewFamilyInstance(point, newFamilyInstance.Symbol, element,
                                Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        }
                    }
                }
            }
            else {
                doc.Delete(oldFamilyInstance.Id);
                if (!newFamilyInstance.Symbol.IsActive) {
                    newFamilyInstance.Symbol.Activate();
                }

                if (newFamilyInstance.Host == null) {
                    if (newFamilyInstance.ViewSpecific) {
                        doc.Create.NewFamilyInstance(point, newFamilyInstance.Symbol, doc.ActiveView);
                    }
                    else {
                        doc.Create.NewFamilyInstance(point, newFamilyInstance.Symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    }
                }
                else {
                    if (element != null) {
                        doc.Create.NewFamilyInstance(point, newFamilyInstance.Symbol, element,
                            Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    }
                }
            }

            // Regenerates so the changed instance is current before the next replacement reads
            // locations.
            doc.Regenerate();
        }

        /// <summary>
        /// Deletes oldFamilyInstance and places newFamilyInstance's type at its point, on its old
        /// host when that type is hosted; e.g. old instance of family A at (5, 0, 0) and template
        /// of family B at (10, 0, 0) leave one B instance at (5, 0, 0), while the template is
        /// untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FamilyInstanceReplaces(Document doc, FamilyInstance oldFamilyInstance, FamilyInstance newFamilyInstance, bool istrue) {
            Element element = null;
            if (oldFamilyInstance.Host != null) {
                element = oldFamilyInstance.Host;
            }

            XYZ point = ((oldFamilyInstance.Location as LocationPoint).Point);
            XYZ point2 = ((newFamilyInstance.Location as LocationPoint).Point);
            // Both must hold, so a target of the same family, or the template itself at the same
            // point, returns with nothing changed.
            if (oldFamilyInstance.Symbol.Family.Name != newFamilyInstance.Symbol.Family.Name && !point.IsAlmostEqualTo(point2)) {
                doc.Delete(oldFamilyInstance.Id);
            }
            else {
                return;
            }

            if (!newFamilyInstance.Symbol.IsActive) {
                newFamilyInstance.Symbol.Activate();
            }

            // Same placement rule as FamilyInstanceReplace: view-specific in the active view,
            // other unhosted as non-structural, hosted only on the old host.
            if (newFamilyInstance.Host == null) {
                if (newFamilyInstance.ViewSpecific) {
                    doc.Create.NewFamilyInstance(point, newFamilyInstance.Symbol, doc.ActiveView);
                }
                else {
                    doc.Create.NewFamilyInstance(point, newFamilyInstance.Symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                }
            }
            else {
                if (element != null) {
                    doc.Create.NewFamilyInstance(point, newFamilyInstance.Symbol, element,
                        Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                }
            }

            doc.Regenerate();
        }
    }
}
