using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.RevitAPI.Element;
using System.Windows.Forms;
using Welvidor.RevitAPI.Common;
using Welvidor.RevitAPI.DocumentEvent;
using Welvidor.RevitAPI.Family;
using Welvidor;

namespace Welvidor.BelviLix.Developer
{
    /// <summary>
    /// The record contains the product data source for the level 350 element
    /// </summary>
    class CRevProductDataSource : IDisposable
    {
        // members
        private string m_sourceFilePath;
        /// <summary>
        /// Outer list is one row per angle, inner list holds every size and angle pair for that
        /// angle.
        /// </summary>
        private List<List<Tuple<double, double>>> m_sizesAndAnglesGrid;
        private List<List<Tuple<double, double>>> m_sizesAndAnglesHeaderGrid;
        private List<string> m_sizesAndAglesRawData;
        private List<Tuple<double, double>> m_sizesAndAnglesList;
        private List<double> m_sizes;
        private List<double> m_angles;
        #region Constructor & Destructors
        /// <summary>
        /// The product data of the sizes at each angle, a row of the grid an angle.
        /// </summary>
        public CRevProductDataSource(List<double> sizes, List<double> angles)
        {
            m_sizes = sizes;
            m_angles = angles;
            m_sizesAndAnglesGrid = angles.Select(a => sizes.Select(s => Tuple.Create(s, a)).ToList()).ToList();
        }

        // Private methods
        private void destroy() {
        } // End of dispose
        #endregion // End of Constructor & Destructors

        #region Properties
        public List<double> sizes {
            get {
                var retVal = m_sizes;

                return retVal;
            } // End of getter
        } // End of property

        public List<double> angles {
            get {
                var retVal = m_angles;

                return retVal;
            } // End of getter
        } // End of property

        /// <summary>
        /// Always a period, whatever the user's regional settings, so size and angle text reads the
        /// same on every machine.
        /// </summary>
        public string numberDecimalSeparator {
            get {
                string retVal = ".";

                return retVal;
            } // End of getter
        } // End of property

        /// <summary>
        /// Gets the list of product data sizes and angles sorted to a grid
        /// The inner list contais all the sizes for a particular angle
        /// </summary>
        public List<List<Tuple<double, double>>> sizesAndAnglesGrid {
            get {
                var retVal = m_sizesAndAnglesGrid;

                return retVal;
            } // End of getter
        } // End of property

        /// <summary>
        /// Gets the list of unique product data sizes and angles sorted to a grid
        /// The inner list contais all the sizes for a particular angle
        /// </summary>
        public List<List<Tuple<double, double>>> sizesAndAnglesGridHeader {
            get {
                var retVal = m_sizesAndAnglesHeaderGrid;

                return retVal;
            } // End of getter
        } // End of property
        #endregion // End of Properties

        #region Methods
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                destroy();
            }
        } // End of Dispose method
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            // Keeps this object reachable until disposal has finished, so the finalizer cannot run
            // while Dispose is still executing.
            GC.KeepAlive(this);
        } // End of Dispose method
        #endregion // End of Methods

    } // End of class CRevProductDataSource

    // Record containing the results for target component placing
    class CRevInstallResultTarget : IDisposable
    {
        private string m_sourceFilePath;
        private string m_targetFilePath;

        #region Constructor & Destructors
        // Private methods
        private void destroy() {
        } // End of dispose
        #endregion // End of Constructor & Destructors

        #region Methods
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                destroy();
            }
        } // End of Dispose method
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        } // End of Dispose method
        #endregion // End of Methods

    } // End of class CRevInstallResultTarget

    // Record class providing the data for LOD360/350 component creation
    partial class CRevInstanceTool : IDisposable
    {
        #region Static members

        /// <summary>
        /// Shared by every instance and reused across calls as long as the wall is still a valid
        /// object in the model.
        /// </summary>
        private static Wall m_bigWall;
        #endregion

        #region Members
        private bool m_enableLOD350;
        private bool m_enableLOD200;
        private Document m_document;

        private UIDocument m_uiDocument;

        #endregion
        #region Properties and members
        /// <summary>
        /// Static so the value outlives the tool instance; read and cleared through
        /// previousBoundingBox.
        /// </summary>
        private static BoundingBoxXYZ m_previousBoundingBox = null;
        private static XYZ m_previousSelectionPoint = null;
        private Autodesk.Revit.ApplicationServices.Application m_application;
        #region Constructor & Destructors
        // document Input, the Revit document
        // uiDoc Input, the Revit UI document
        public CRevInstanceTool(Document document, UIDocument uiDoc)
        {

            m_document = document;
            m_uiDocument = uiDoc;
            m_application = document.Application;
            GC.KeepAlive(this);
        } // End of Constructor
        // Private methods
        private void destroy() {
        } // End of dispose
        #endregion // End of Constructor & Destructors
        #region Methods
        // Creates the project item tree for the elements input Revit document
        // document Input, the Revit document
        // Returns the created project item tree for the input Revit document
        public static CRevProjectItem createFamilyTree(Document document)
        {
            // The root node always exists, so an empty tree with no children comes back when the
            // document is null or has no families.
            CRevProjectItem tree = new CRevProjectCategoryItem(0, "Families");

            if (document != null)
            {
                var categories = CRevInstanceTool.categories();
                foreach (var category in categories)
                {
                    var families = ElementIter.Families(document, category);
                    // Categories with no families get no node in the tree.
                    if (families.Count > 0)
                    {
                        var cat = new CRevCategory(category, document);
                        var categName = cat.name();
                        // A category without a name is skipped entirely along with its families.
                        if (categName == null)
                        {
                            continue;
                        }
                        var categoryItem = new CRevProjectCategoryItem(0, categName);

                        foreach (var fam in families)
                        {
                            var childItem = new CRevProjectFamilyItem(fam.Name, fam);
                            categoryItem.addChild(childItem);
                        }
                        tree.addChild(categoryItem);
                    }
                }
            }

            return tree;
        } // End of createFamilyTree method

        // Returns the base wall that is used to quarantee walls in the walls are not extremen in elevation
        // when the original walls doesn't exist
        // document Input, the active revit document
        public static Wall baseHostWall(Document document)
        {
            // Rebuilds the wall when it was never created or has been deleted or invalidated, for
            // example after undo or after switching documents.
            if(document != null) {
                if(m_bigWall != null) {
                    if(!m_bigWall.IsValidObject || !m_bigWall.Document.Equals(document)) {
                        m_bigWall = createBaseHostWall(document);
                    }
                }
                else {
                    m_bigWall = createBaseHostWall(document);
                }

                return m_bigWall;
            }

            return null;
        }

        // Gets the static member m_previousBoundingBox and resets it
        public static BoundingBoxXYZ previousBoundingBox()
        {
            // Read once: the stored box is cleared, so a second call returns null until a new box
            // is stored.
            BoundingBoxXYZ result = m_previousBoundingBox;

            m_previousBoundingBox = null;

            return result;
        } // End of previousBoundingBox

        /// <summary>
        /// Gets the static member m_previousSelectionPoint and resets it
        /// </summary>
        public static XYZ previousSelectionPoint()
        {
            // Read once: the stored point is cleared, so a second call returns null until a new
            // point is stored.
            XYZ result = m_previousSelectionPoint;

            m_previousSelectionPoint = null;

            return result;
        } // End of previousSelectionPoint
        #endregion

        #region Properties
        /// <summary>
        /// Flag true if enable LOD 350 detail level
        /// </summary>
        public bool enblLOD350 {
            get {
                bool retVal = m_enableLOD350;

                return retVal;
            } // End of getter
            set {
                m_enableLOD350 = value;
            } // End of setter
        } // End of property

        /// <summary>
        /// Flag true if enable LOD 200 detail level
        /// </summary>
        public bool enblLOD200 {
            get {
                return m_enableLOD200;
            }
            set {
                m_enableLOD200 = value;
            }
        }
        #endregion Properties
        #region Methods
        // Returns the level with lowest elevation from input document
        // document Input, the active revit document
        protected static Level lowestLevel(Document document)
        {

            List<Level> levels = ElementIterGeneric.Elements<Level>(document);

            // Returns null both when there are no levels and when every level lies at or above the
            // starting threshold.
            if(levels == null)
            {
                return null;
            }

            // Starting threshold in internal units; a level at or above this elevation is never
            // picked.
            double lowest = 1000000;
            Level lowestLevel = null;
            foreach(Level level in levels)
            {

                // Strict comparison, so the first level found wins when several share the lowest
                // elevation.
                if(level.Elevation < lowest)
                {
                    lowest = level.Elevation;
                    lowestLevel = level;
                }

            }

            return lowestLevel;

        }

        // Returns the inner face of the wall
        // wall Input, the wall to be examined
        protected static Face innerFaceOfWall(Wall wall)
        {
            XYZ wallOrientation;
            XYZ wallDir;
            if(wall == null) {
                return null;
            }
            LocationCurve lc = wall.Location as LocationCurve;
            if(lc == null) {
                return null;
            }

            Options opt = new Options();
            // References are needed so the returned face can be used to host elements.
            opt.ComputeReferences = true;
            GeometryElement geElem = wall.get_Geometry(opt);

            if(geElem == null)
            {
                return null;
            }

            XYZ startPoint = lc.Curve.GetEndPoint(0);
            XYZ endPoint = lc.Curve.GetEndPoint(1);
            wallOrientation = wall.Orientation;
            wallDir = new XYZ(endPoint.X - startPoint.X,
                                     endPoint.Y - startPoint.Y,
                                     endPoint.Z - startPoint.Z);
            // Only the direction of the wall curve matters for the perpendicular test below.
            wallDir.Normalize();

            Face targetFace = null;
            foreach(GeometryObject geoObj in geElem)
            {
                Solid geoSolid = geoObj as Solid;
                if(null != geoSolid)
                {
                    foreach(Face geoFace in geoSolid.Faces)
                    {
                        PlanarFace pFace = geoFace as PlanarFace;
                        if(pFace != null)
                        {
                            bool isHorizontal = false;
                            // A normal perpendicular to Z means the face is vertical, so it is one
                            // of the side faces rather than the top or bottom.
                            double dotHor = XYZ.BasisZ.DotProduct(pFace.FaceNormal);
                            if(Math.Abs(dotHor) < 0.0001)
                            {
                                isHorizontal = true;
                            }

                            if(isHorizontal)
                            {
                                bool isVertical = false;
                                // Excludes the end faces, whose normals run along the wall
                                // direction.
                                double dotVert = wallDir.DotProduct(pFace.FaceNormal);
                                if(Math.Abs(dotVert) < 0.0001)
                                {
                                    isVertical = true;
                                }

                                if(isVertical)
                                {
                                    bool isInner;
                                    // The inner face is taken as the one whose normal points
                                    // against the wall orientation, the exterior side; both side
                                    // faces tie when the normal is exactly perpendicular and then
                                    // neither is chosen.
                                    if(wallOrientation.DotProduct(pFace.FaceNormal) < 0)
                                    {
                                        isInner = true;
                                    }
                                    else
                                    {
                                        isInner = false;
                                    }

                                    if(isInner)
                                    {
                                        targetFace = geoFace;
                                        break;
                                    }


                                }

                            }

                        }


                    }

                    // Stops at the first solid that yields a face, so later solids are not
                    // examined.
                    if(targetFace != null)
                    {
                        break;
                    }
                }

            }

            return targetFace;

        }

        /// <summary>
        /// Asks a point in the active view plane from user
        /// uiDocument Input, the UI document
        /// tipText Input, the tip text presented to user
        /// </summary>
        protected XYZ selectLevelPoint(UIDocument uiDocument, string tipText)
        {
            if(uiDocument == null)
            {
                return null;
            }

            XYZ position = null;

            // When the user cancels the pick, null is returned instead of an exception reaching
            // the caller.
            try
            {
                position = uiDocument.Selection.PickPoint(tipText);
            }
            catch(Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return null;
            }
            GC.KeepAlive(this);
            return position;


        }
        #endregion // End of Methods

        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                destroy();
            }
        } // End of Dispose method
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        } // End of Dispose method
        #endregion // End of Methods
    } // End of class CRevInstanceTool

    /// <summary>
    /// Class managing a grid cell for the level install grid.
    /// </summary>
    class CRevLevelInstallGridItem : IDisposable
    {
        //members
        private Tuple<double, double> m_sizeAndAngle;
        private Tuple<double, double> m_sizeAndAngleHeader;
        private CRevElement m_element;
        private InstallResult m_installResult;
        #region Constructor & Destructors
        // Private methods
        private void destroy() {
        } // End of dispose
        #endregion // End of Constructor & Destructors
        #region Methods


        /// <summary>
        /// Gets/sets the size and angle key combo for the matrix
        /// </summary>
        public Tuple<double, double> sizeAndAngle {
            get {
                var retVal = m_sizeAndAngle;

                return retVal;
            } // End of getter

            set {
                m_sizeAndAngle = value;
            } // End of setter
        } // End of property

        /// <summary>
        /// Gets/sets the size and angle key combo for the matrix header
        /// </summary>
        public Tuple<double, double> sizeAndAngleHeader {
            get {
                var retVal = m_sizeAndAngleHeader;

                return retVal;
            } // End of getter

            set {
                m_sizeAndAngleHeader = value;
            } // End of setter
        } // End of property

        /// <summary>
        /// Gets/sets the Revit element when it was inserted
        /// </summary>
        public CRevElement element {
            get {
                var retVal = m_element;

                return retVal;
            } // End of getter

            set {
                m_element = value;
            } // End of setter
        } // End of propert

        /// <summary>
        /// Gets/sets the result of install
        /// </summary>
        public InstallResult installResult {
            get {
                var retVal = m_installResult;

                return retVal;
            } // End of getter

            set {
                m_installResult = value;
            } // End of setter
        } // End of propert
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                destroy();
            }
        } // End of Dispose method
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        } // End of Dispose method
        #endregion // End of Methods

    } // End of class CRevLevelInstallGridItem

    /// <summary>
    /// Class managing the level grid for 3D install
    /// </summary>
    partial class CRevLevelInstallGrid : IDisposable
    {
        // Document used
        private Document m_document;
        // Grid sizes and angles
        CRevProductDataSource m_productDataSource;
        // Grid elements
        List<List<CRevLevelInstallGridItem>> m_gridItems;
        // Cell bounding box size
        XYZ m_cellBoxSize;
        // base point for the grid to be started at
        XYZ m_baseXYZ;
        // Used family symbol element for fitting
        FamilySymbol m_familySym;
        // The base level of the document
        Autodesk.Revit.DB.Level m_baseLevel;
        // the grid bounding box size
        XYZ m_gridBoxSize;
        // header min height
        double m_headerMinHeight;
        // header title for Y axis
        string m_headerTitleY;
        // header title for X axis
        string m_headerTitleX;
        // header min width for Y axis values
        double m_headerTitleYMinWidth;
        // header mint width for X axis values
        double m_headerTitleXMinWidth;
        // header min width of the value cell
        double m_headerValueMinWidth;

        #region Properties
        /// <summary>
        /// Returns the items in the grid matrix
        /// </summary>
        public List<List<CRevLevelInstallGridItem>> gridItems {
            get {
                var retVal = m_gridItems;

                return retVal;
            } // End of getter
        } // End of property
        #endregion // End of properties

        #region Methods
        /// <summary>
        /// Returns curve type to match with the diameter list for pipe fittings
        /// elbowDimension
        /// </summary>
        /// Curve type to use for constructing the curve route
        private CRevCurveType pipeCurveType(DimensionData elbowDimension)
        {
            List<CRevCurveType> pipeCurveTypes = CRevCurveType.curveTypes(m_document, BuiltInCategory.OST_PipeCurves);

            CRevCurveType retVal = null;
            foreach(CRevCurveType item in pipeCurveTypes)
            {
                // A curve type matches when its active elbow rule for this dimension resolves to
                // the family symbol used by this grid.
                Element el = item.activeFittingType(RoutingPreferenceRuleGroupType.Elbows, elbowDimension);
                if(el != null)
                {
                    string typeId = el.UniqueId;
                    string id = m_familySym.UniqueId;
                    // Compared by UniqueId, so the match holds only for the same type element in
                    // the same document.
                    if(typeId.Equals(id))
                    {
                        retVal = item;
                        break;
                    }
                }
            }

            GC.KeepAlive(this);
            // Returns null when no pipe curve type uses this fitting symbol as its elbow.
            return retVal;
        } // End of pipeCurveType method
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                destroy();
            }
        } // End of Dispose method
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        } // End of Dispose method
        #endregion // End of Methods

    } // End of class CRevLevelInstallGrid
} // End of namespace Welvidor.BelviLix.Developer
