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

        /// <summary>
        /// The user chooses a line type of the project's line families, loaded from disk when it
        /// has none, and draws lines of it through the points picked.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            List< Family > families = Welvidor.BelviLix.Features.Common.LineDrawing.families( m_document, isSupportedLineType );
            if( families.Count == 0 )
            {
                using( Transaction transaction = new Transaction( m_document, CRevString.localStr( 74522, "Load Line Family" ) ) )
                {
                    transaction.Start();
                    families.Add( loadLineFamilyFromDisk() );
                    transaction.Commit();
                }
            }
            if( !chooseLineType( families ) )
            {
                return false;
            }
            return Welvidor.BelviLix.Features.Common.LineDrawing.draw( m_uiDocument, m_selectedFamilySymbol ) > 0;
        }

        // The window is made here, apart, so that the command runs up to it where WPF is missing.
        private bool chooseLineType( List< Family > families )
        {
            return showWindow( new LineDrawingWindow(), families );
        }

        //! Selected family symbol
        protected FamilySymbol m_selectedFamilySymbol;

        //! Use masking
        protected bool m_useMasking;
    }
}
