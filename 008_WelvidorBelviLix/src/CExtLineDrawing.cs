using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;
using RevitCommonUtils;
using RevitCommonUtils.Logging;
using WPFAPI.Exception;
using WPFAPI.VM.Interfaces;
using WPFAPI.GUI.Utilities;
using BelviLix.RevitAPI;
using BelviLix.Revit.Common.Element;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitCommonUtils;
using Welvidor.RevitAPI.Exception;
using Welvidor.Utilities;
using System.Collections.Generic;
using Welvidor.RevitAPI.Selection;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
    //! Base command for line-based product destribution
    [Journaling(JournalingMode.UsingCommandData)]
    [Transaction(TransactionMode.Manual)]    
    [ARevDatasetDemandAttribute( false )]
    [ARevValidViewTypeAttribute( new ViewType[]{
        ViewType.FloorPlan,
        ViewType.CeilingPlan,
        ViewType.EngineeringPlan,
        ViewType.AreaPlan,
        ViewType.Elevation,
        ViewType.Section,
        ViewType.DraftingView,
        ViewType.Legend,
        ViewType.Detail
    })]
    public abstract class CExtLineDrawing : CExtBaseCommand
    {                      
        // Returns true only when the user confirms; implementations set m_selectedFamilySymbol in
        // that case.
        protected abstract bool showWindow( LineDrawingWindow lineDrawingWnd, List< Family > families );
                  
        // Decides, by the symbol alone, whether it belongs to this command's line kind.
        protected abstract bool isSupportedLineType( FamilySymbol fs );

        // Loads the line family from disk and returns it.
        protected abstract Family loadLineFamilyFromDisk();                        

        //! Selected family symbol
        protected FamilySymbol m_selectedFamilySymbol;

        //! Use masking
        protected bool m_useMasking;
    }
}
