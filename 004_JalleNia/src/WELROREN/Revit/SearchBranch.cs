/*
 * Builds a tree of MEP elements connected to a starting element by walking Revit connectors, and
 * can keep only chosen element types. The start comes from a constructor, from an ElementNode, or
 * from an interactive pick that also chooses the starting connector by its distance to the clicked
 * point. DoSearch calls Run, which seeds root and recurses through IteraterElement. Each node
 * follows its ConnectorOut link into Next and its SubConnectors into SubElementNode, using
 * viewBindConnector to cross to the neighbouring element and isLegal to filter types and detect
 * revisits. GetListRoot exposes the finished tree, and GetAllElement flattens its conduit, cable
 * tray, pipe and duct elements into a list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Windows.Forms;


using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
namespace WELROREN.Revit
{
    /// <summary>
    /// Holds one search: its start, its filter, the tree it builds and the elements it has already
    /// accepted. Fields persist between calls, so a second search on the same instance sees the
    /// first one's visited elements.
    /// </summary>
    public class SearchBranch
    {
        /// <summary>
        /// Every element isLegal has accepted, compared by Id. The root element is not added here,
        /// because only nodes reached through a connector pass through isLegal.
        /// </summary>
        private List<Autodesk.Revit.DB.Element> lstElements;
        /// <summary>
        /// Types accepted by isLegal when isFilter is true. IteraterElement also reads it, whatever
        /// isFilter is, to decide whether equipment nodes are expanded.
        /// </summary>
        private List<ElementType> lstSearchType;
        private Autodesk.Revit.DB.Element startElement;
        private ElementNode root;
        /// <summary>
        /// When false, isLegal accepts every type and only checks for revisits.
        /// </summary>
        private bool isFilter;
        /// <summary>
        /// Set only by the UIDocument constructors; the two pick methods need them.
        /// </summary>
        private Document doc;
        private UIDocument uiidoc;
        private Selection selection;
        private int errorCount;

        /// <summary>
        /// Reuses elemNode as root, so Run walks from it as given instead of building a new node
        /// from its element.
        /// </summary>
        public SearchBranch(ElementNode elemNode)
        {
            lstElements = new List<Autodesk.Revit.DB.Element>();
            lstSearchType = new List<ElementType>();
            startElement = null;
            root = null;
            isFilter = false;
            doc = null;
            uiidoc = null;
            selection = null;
            errorCount = 0;
            root = elemNode;
            startElement = elemNode.Element;
        }
        /// <summary>
        /// isFilter stays false here, so isLegal accepts any type and searchType only decides
        /// whether equipment nodes are expanded. The list is kept by reference, not copied.
        /// </summary>
        public SearchBranch(ElementNode elemNode, List<ElementType> searchType)
        {
            lstElements = new List<Autodesk.Revit.DB.Element>();
            lstSearchType = new List<ElementType>();
            startElement = null;
            root = null;
            isFilter = false;
            doc = null;
            uiidoc = null;
            selection = null;
            errorCount = 0;
            root = elemNode;
            startElement = elemNode.Element;
            lstSearchType = searchType;
        }
        /// <summary>
        /// No start element is set. Call PickFirstElement or PickFirstNearElement before DoSearch,
        /// or DoSearch throws.
        /// </summary>
        public SearchBranch(UIDocument uiDoc) 
        {
            lstElements = new List<Autodesk.Revit.DB.Element>();
            lstSearchType = new List<ElementType>();
            startElement = null;
            root = null;
            isFilter = false;
            doc = null;
            uiidoc = null;
            selection = null;
            errorCount = 0; 
            uiidoc = uiDoc;
            doc = uiDoc.Document;
            selection = uiDoc.Selection;
        }
        /// <summary>
        /// Filtered search: elements typed FamilyInstance always pass alongside searchType, and
        /// AddSearchType widens Duct or Pipe to include the flex variant.
        /// </summary>
        public SearchBranch(ElementType searchType,UIDocument uiDoc) 
        {
            lstElements = new List<Autodesk.Revit.DB.Element>();
            lstSearchType = new List<ElementType>();
            startElement = null;
            root = null;
            isFilter = false;
            doc = null;
            uiidoc = null;
            selection = null;
            errorCount = 0;
            uiidoc = uiDoc;
            doc = uiDoc.Document;
            selection = uiDoc.Selection;
            isFilter = true;
            lstSearchType.Add(ElementType.FamilyInstance);
            AddSearchType(searchType);
        }
        /// <summary>
        /// Same as the single-type constructor, with both types widened through AddSearchType.
        /// </summary>
        public SearchBranch(ElementType searchType1,ElementType searchType2, UIDocument uiDoc)
        {
            lstElements = new List<Autodesk.Revit.DB.Element>();
            lstSearchType = new List<ElementType>();
            startElement = null;
            root = null;
            isFilter = false;
            doc = null;
            uiidoc = null;
            selection = null;
            errorCount = 0;
            uiidoc = uiDoc;
            doc = uiDoc.Document;
            selection = uiDoc.Selection;
            isFilter = true;
            lstSearchType.Add(ElementType.FamilyInstance);
            AddSearchType(searchType1);
            AddSearchType(searchType2);
        }
        /// <summary>
        /// Lets the user pick an element, then roots the tree at it together with the connector
        /// whose origin lies nearest the clicked point. Only connectors closer than 10000 can win;
        /// if none qualifies, the root gets a null connector. Example: connectors at distances 2
        /// and 5 from the click give the one at 2.
        /// </summary>
        public void PickFirstElement(ISelectionFilter selectionFilter, string tip)
        {
            if (uiidoc != null)
            {
                // If the user cancels, PickObject throws before startElement or root is changed.
                Autodesk.Revit.DB.Reference reference = selection.PickObject(ObjectType.Element, selectionFilter, tip);
                Autodesk.Revit.DB.Element startElement = doc.GetElement(reference);

                // GlobalPoint is where the element was clicked; each connector's Origin is
                // measured against it.
                XYZ pt = reference.GlobalPoint;
                this.startElement = startElement;
                ElementNode elemNode = new ElementNode(startElement);
                ConnectorSetIterator csi = elemNode.GetCSI();
                Connector avcCn = null;
                double dilmin = 10000.0;
                double dildis = -1;
                while (csi.MoveNext())
                {
                    Connector cn = csi.Current as Connector;
                    if (cn != null)
                    {
                        dildis = pt.DistanceTo(cn.Origin);
                        if (dildis < dilmin)
                        {
                            dilmin = dildis;
                            avcCn = cn;
                        }
                    }
                }
                this.root = new ElementNode(startElement, avcCn);
            }
            else
            {
                throw new Exception("找不到活动文档");
            }
        }
        /// <summary>
        /// Same pick as PickFirstElement, but it keeps the connector farthest from the clicked
        /// point. The running maximum starts at 0 and is replaced only by a strictly larger
        /// distance, so with distances 2 and 5 the one at 5 wins. If every connector sits at
        /// distance 0, the root gets a null connector.
        /// </summary>
        public void PickFirstNearElement(ISelectionFilter selectionFilter, string tip)
        {
            if (uiidoc != null)
            {
                Autodesk.Revit.DB.Reference reference = selection.PickObject(ObjectType.Element, selectionFilter, tip);
                Autodesk.Revit.DB.Element startElement = doc.GetElement(reference);

                XYZ pt = reference.GlobalPoint;
                this.startElement = startElement;
                ElementNode elemNode = new ElementNode(startElement);
                ConnectorSetIterator csi = elemNode.GetCSI();
                Connector avcCn = null;
                double dilmin = 0.0;
                double dildis = -1;
                
                while (csi.MoveNext())
                {
                    Connector cn = csi.Current as Connector;
                    if (cn != null)
                    {
                        dildis = pt.DistanceTo(cn.Origin);
                        if (dildis > dilmin)
                        {
                            dilmin = dildis;
                            avcCn = cn;
                        }
                    }
                }
                this.root = new ElementNode(startElement, avcCn);
            }
            else
            {
                throw new Exception("找不到活动文档");
            }
        }
        /// <summary>
        /// Unfiltered search from an element. Run wraps it in an ElementNode built with no
        /// connector argument.
        /// </summary>
        public SearchBranch(Autodesk.Revit.DB.Element elem) 
        {
            lstElements = new List<Autodesk.Revit.DB.Element>();
            lstSearchType = new List<ElementType>();
            startElement = null;
            root = null;
            isFilter = false;
            doc = null;
            uiidoc = null;
            selection = null;
            errorCount = 0;
            startElement = elem;
        }
        public SearchBranch(Autodesk.Revit.DB.Element elem,ElementType searchType) 
        {
            lstElements = new List<Autodesk.Revit.DB.Element>();
            lstSearchType = new List<ElementType>();
            startElement = null;
            root = null;
            isFilter = false;
            doc = null;
            uiidoc = null;
            selection = null;
            errorCount = 0;
            startElement = elem;
            isFilter = true;
            lstSearchType.Add(ElementType.FamilyInstance);
            AddSearchType(searchType);
        }
        public SearchBranch(Autodesk.Revit.DB.Element elem, ElementType searchType1,ElementType searchType2)
        {
            lstElements = new List<Autodesk.Revit.DB.Element>();
            lstSearchType = new List<ElementType>();
            startElement = null;
            root = null;
            isFilter = false;
            doc = null;
            uiidoc = null;
            selection = null;
            errorCount = 0;
            startElement = elem;
            isFilter = true;
            lstSearchType.Add(ElementType.FamilyInstance);
            AddSearchType(searchType1);
            AddSearchType(searchType2);
        }
        public SearchBranch(Autodesk.Revit.DB.Element elem, ElementType searchType1, ElementType searchType2,ElementType searchType3)
        {
            lstElements = new List<Autodesk.Revit.DB.Element>();
            lstSearchType = new List<ElementType>();
            startElement = null;
            root = null;
            isFilter = false;
            doc = null;
            uiidoc = null;
            selection = null;
            errorCount = 0;
            startElement = elem;
            isFilter = true;
            lstSearchType.Add(ElementType.FamilyInstance);
            AddSearchType(searchType1);
            AddSearchType(searchType2);
            AddSearchType(searchType3);
        }
        /// <summary>
        /// Filters by searchType exactly as passed. Unlike the single-type constructors,
        /// FamilyInstance is not added and Duct or Pipe is not widened. The list is held by
        /// reference, so later changes by the caller affect the search.
        /// </summary>
        public SearchBranch(Autodesk.Revit.DB.Element elem,List<ElementType> searchType) 
        {
            lstElements = new List<Autodesk.Revit.DB.Element>();
            lstSearchType = new List<ElementType>();
            startElement = null;
            root = null;
            isFilter = false;
            doc = null;
            uiidoc = null;
            selection = null;
            errorCount = 0;
            startElement = elem;
            isFilter = true;
            lstSearchType = searchType;
        }
        /// <summary>
        /// Runs the walk and reports success. Any exception from Run, including the revisit check
        /// in isLegal, is caught and yields false, leaving under root whatever part of the tree was
        /// built before the failure. A missing start element throws before the try, so that case
        /// reaches the caller.
        /// </summary>
        public bool DoSearch()
        {
            if (startElement == null) throw new Exception("找不到活动文档");

            bool result = false;
            try
            {
                Run();
                result = true;
                return result;
            }
            catch (Exception)
            {
                result = false;
                return result;
            }
        }
        /// <summary>
        /// Searches from a caller-supplied node, replacing both root and startElement. lstElements
        /// from earlier searches is kept, so elements visited before count as revisits.
        /// </summary>
        public bool DoSearch(ElementNode Node)
        {
            startElement = Node.Element;
            root = Node;
            if (startElement == null) throw new Exception("找不到活动文档");

            bool result = false;
            try
            {
                Run();
                result = true;
                return result;
            }
            catch (Exception)
            {
                result = false;
                return result;
            }
        }
        /// <summary>
        /// Duct and FlexDuct are added as a pair, as are Pipe and FlexPipe, so choosing either form
        /// accepts both; other types are added alone. Repeats only duplicate entries, which the
        /// equality and Contains checks that read the list do not mind.
        /// </summary>
        private void AddSearchType(ElementType type)
        {
            if(type == ElementType.Duct || type == ElementType.FlexDuct)
            {
                lstSearchType.Add(ElementType.Duct);
                lstSearchType.Add(ElementType.FlexDuct);
            }
            else if(type == ElementType.Pipe || type == ElementType.FlexPipe)
            {
                lstSearchType.Add(ElementType.Pipe);
                lstSearchType.Add(ElementType.FlexPipe);
            }
            else
            {
                lstSearchType.Add(type);
            }
        }
        /// <summary>
        /// A new root is built only when no constructor, pick or DoSearch(ElementNode) has supplied
        /// one.
        /// </summary>
        private void Run()
        {
            if (root == null)
            {
                root = new ElementNode(startElement);
            }
            IteraterElement(root);
        }
        /// <summary>
        /// Checks and records a visit in one call: returns true if an element with the same Id was
        /// seen, otherwise appends it and returns false. The scan is linear, so n accepted elements
        /// cost on the order of n squared comparisons.
        /// </summary>
        private bool isExsitElement(Autodesk.Revit.DB.Element element)
        {
            foreach (var element1 in lstElements )
            {
                if (element1.Id == element.Id) return true;
            }
            lstElements.Add(element);
            return false;
        }
        /// <summary>
        /// Depth-first walk that fills each node's Next and SubElementNode, with three paths. An
        /// equipment node not in the search list is cut off. A node with no usable outgoing link
        /// only expands its branches. Otherwise the Next chain is walked completely before the
        /// branches are expanded.
        /// </summary>
        private void IteraterElement(ElementNode pNode)
        {
            // Clearing Next and both child lists makes the equipment node a leaf, so nothing
            // beyond it enters the tree.
            if (pNode.Type == ElementType.Equiment&&! lstSearchType.Contains(ElementType.Equiment))
            {
                pNode.Next = null;
                if(pNode.SubElementNode != null)
                {
                    pNode.SubElementNode.Clear();
                }
                if(pNode.SubConnectors != null)
                {
                    pNode.SubConnectors.Clear();
                }
                return;
            }
            // No outgoing connector: only the SubConnectors are followed.
            if (pNode.ConnectorOut == null)
            {
                if (pNode.SubConnectors != null)
                {
                    foreach (var connector in pNode.SubConnectors)
                    {
                        // bindConnector belongs to the neighbouring element, so the child node is
                        // built from that neighbour and the connector through which it was
                        // reached.
                        Connector bindConnector = viewBindConnector(connector);
                        if(bindConnector == null)
                        {
                            continue;
                        }
                        ElementNode subEleNode = new ElementNode(bindConnector.Owner, bindConnector);
                        // A rejected type is skipped, which also prunes everything beyond it.
                        if (!isLegal(subEleNode))
                        {
                            continue;
                        }
                        pNode.SubElementNode.Add(subEleNode);

                    }
                    // Children are recorded first and recursed afterwards, so all siblings are
                    // marked visited before any of them is explored.
                    foreach (var subEleNode in pNode.SubElementNode)
                    {
                        subEleNode.Preview = pNode;
                        IteraterElement(subEleNode);
                    }
                }
                return;
            }
            // Null means the outgoing connector is unconnected or has no partner of an accepted
            // connector type; that case is handled like a missing ConnectorOut.
            Connector bindConnectorOut = viewBindConnector(pNode.ConnectorOut);
            if(bindConnectorOut == null)
            {
                if (pNode.SubConnectors != null)
                {
                    foreach (var connector in pNode.SubConnectors)
                    {
                        Connector bindConnector = viewBindConnector(connector);
                        if (bindConnector == null)
                        {
                            continue;
                        }
                        ElementNode subEleNode = new ElementNode(bindConnector.Owner, bindConnector);
                        if (!isLegal(subEleNode))
                        {
                            continue;
                        }
                        pNode.SubElementNode.Add(subEleNode);

                    }
                    foreach (var subEleNode in pNode.SubElementNode)
                    {
                        subEleNode.Preview = pNode;
                        IteraterElement(subEleNode);
                    }
                }
                return;
            }
            Connector targetBindConnectorOut = bindConnectorOut;
            ElementNode nextNode = new ElementNode(targetBindConnectorOut.Owner, targetBindConnectorOut);
            // When the next element is rejected, the method returns here, so this node's
            // SubConnectors are not explored either.
            if (!isLegal(nextNode))
            {
                return;
            }
            pNode.Next = nextNode;
            nextNode.Preview = pNode; 
            IteraterElement(nextNode);
            // Branches are gathered only after the Next chain has been walked. An element
            // reachable both along the run and from a branch is therefore claimed by the run, and
            // reaching it again from the branch throws in isLegal.
            if (pNode.SubConnectors != null)
            {
                foreach (var connector in pNode.SubConnectors)
                {
                    Connector bindConnector = viewBindConnector(connector);
                    if (bindConnector == null)
                    {
                        continue;
                    }
                    ElementNode subEleNode = new ElementNode(bindConnector.Owner, bindConnector);
                    if (isLegal(subEleNode))
                    {
                        pNode.SubElementNode.Add(subEleNode);
                    }
                }
                foreach (var subEleNode in pNode.SubElementNode)
                {
                    subEleNode.Preview = pNode;
                    IteraterElement(subEleNode);
                }
            }

        }
        
        /// <summary>
        /// Decides whether a node enters the tree: any type when unfiltered, otherwise only types
        /// in lstSearchType. An accepted element already in lstElements means the network loops
        /// back on itself, and throwing stops the walk instead of recursing forever; DoSearch turns
        /// that into false. Rejected elements are not recorded, so they can be tested again from
        /// another path.
        /// </summary>
        private bool isLegal(ElementNode elementNode)
        {
            ElementType theType = elementNode.Type;
            bool result = false;
            if (!isFilter)
            {
                result = true;
            }
            else
            {
                foreach (ElementType type in lstSearchType)
                {
                    if (theType == type)
                    {
                        result = true;
                        break;
                    }
                }
            }
            if (result)
            {
                if (isExsitElement(elementNode.Element))
                {
                    throw new Exception("程序陷入死循环！");
                }
            }
            return result;
        }
        /// <summary>
        /// Finds the connector on another element that cn is joined to. It walks cn.AllRefs, skips
        /// connectors owned by cn's own element (compared by UniqueId) and returns the first whose
        /// type is End, Curve or AllModes. It returns null for a null or unconnected connector, or
        /// when no such partner exists.
        /// </summary>
        private Connector viewBindConnector(Connector cn)
        {
            Connector resultCn = null;

            if (cn != null)
            {
                if (cn.IsConnected)
                {
                    ConnectorSet cset = cn.AllRefs;
                    ConnectorSetIterator csi = cset.ForwardIterator();
                    bool y12 = csi.MoveNext();
                    while (y12)
                    {
                        Connector decCn = csi.Current as Connector;
                        if (decCn != null)
                        {
                            if (decCn.Owner.UniqueId != cn.Owner.UniqueId)
                            {
                                if ((decCn.ConnectorType == ConnectorType.End) ||
                          (decCn.ConnectorType == ConnectorType.Curve) ||
                          (decCn.ConnectorType == ConnectorType.AllModes))
                                {
                                    resultCn = decCn;
                                    break;
                                }
                            }

                        }
                        y12 = csi.MoveNext();
                    }
                }
            }
            return resultCn;
        }

        /// <summary>
        /// Null if no ElementNode was supplied and neither a pick nor a search has run.
        /// </summary>
        public ElementNode GetListRoot()
        {
            return root;
        }
        /// <summary>
        /// The element the search starts from, as set by a constructor, a pick or
        /// DoSearch(ElementNode).
        /// </summary>
        public Autodesk.Revit.DB.Element GetElementIn()
        {
            return startElement;
        }
        
        private TreeView getTree()
        {
            TreeView tvw = null;
            iteraterElementNode(root);
            return tvw;
        }
        private TreeView getTree(Selection selection, Document doc)
        {
            TreeView tvw = null;
            this.selection = selection;
            this.doc = doc;
            iteraterElementNode(root);
            MessageBox.Show(this.errorCount.ToString());
            return tvw;
        }
        private void iteraterElementNode(ElementNode pRootNode)
        {
        }

        /// <summary>
        /// Pre-order walk from en that appends conduits, cable trays, pipes and ducts, then
        /// descends into Next before the branch nodes. Other elements, such as flex ducts, flex
        /// pipes and family instances, are not added, but their children are still visited. The
        /// list is appended to and not cleared, so repeated calls accumulate.
        /// </summary>
        public void GetAllElement(ElementNode en, ref List<Autodesk.Revit.DB.MEPCurve> listElement)
        {
            if(en == null)
            {
                return;
            }

            Autodesk.Revit.DB.Element thisElement = en.Element;
            // All four classes derive from MEPCurve, so the cast below succeeds for anything that
            // passes this test.
            if ((thisElement is Conduit) || (thisElement is CableTray) || (thisElement is Pipe) || (thisElement is Autodesk.Revit.DB.Mechanical.Duct))
            {
                listElement.Add((Autodesk.Revit.DB.MEPCurve)thisElement);
            }
            GetAllElement(en.Next, ref listElement);
            if (en.SubElementNode != null)
            {
                foreach (var subNode in en.SubElementNode)
                {
                    GetAllElement(subNode, ref listElement);
                }
            }
        }
    }
     
} 
