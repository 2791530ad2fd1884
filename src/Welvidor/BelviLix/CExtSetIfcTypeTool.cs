/*
 * Part of the IFC type command on the project-product base. It supplies a
 * CRevIfcTypeProjectProductItemFactory to build the product tree, a localized transaction name,
 * and read access to the product and IFC type lists. finishCommand hands over to the shared
 * CRevSetIfcTypeManageVM instance's finish and does not call the base finishCommand.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Selection;
using Welvidor.BelviLix.GUI.Views.Utilities;
using Welvidor.RevitCommonUtils;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.GUI.ViewModels;
using Welvidor.BelviLix.ViewModels;
using WPFAPI.Exception;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;
using Welvidor.Utilities;

namespace Welvidor.BelviLix
{
    //! Command for set ifc type
    [Journaling( JournalingMode.UsingCommandData )]
    [Transaction( TransactionMode.Manual )]
    [CommandId( CommandId.cmd_ifc_manage_types )]
    [ARevDatasetDemandAttribute( false )]
    [ARevIgnoreViewCheckingAttribute( true )]
    public partial class CExtSetIfcTypeTool : CExtProjectProductBase
    {
        private protected override CRevProjectProductItemFactory projectProductItemFactory
        {
            get
            {
                // Each read builds a new factory, and that factory's constructor resets and
                // re-initializes the shared IFC type value provider for the document, so every
                // read repeats that work.
                CRevProjectProductItemFactory factory = new CRevIfcTypeProjectProductItemFactory( m_document );
                return factory;
            }
        }

        //! Get the name of the transaction to be performed
        private protected override string transactionName
        {
            get
            {
                string temp = CRevString.localStr( 21530, "Set IFC Type" );
                GC.KeepAlive( this );
                return temp;
            }
        }

        //! Get protected member
        private protected IList< CRevProjectItem > products
        {
            get
            {
                // The base's list is returned itself, not a copy, so changes made through it
                // change the command's state.
                IList< CRevProjectItem > temp = this.m_products;
                return temp;
            }
        }

        //! Get protected member
        private protected List< CRevIfcType > ifcTypes
        {
            get
            {
                // Hands out m_ifcTypes itself, which is null until something assigns it.
                List< CRevIfcType > temp = this.m_ifcTypes;
                return temp;
            }
        }
               

        private protected List< CRevIfcType > m_ifcTypes;

        /// <summary>
        /// One window id per process, made by the static constructor below as a fresh GUID string.
        /// </summary>
        private protected static string m_VmId;
        static CExtSetIfcTypeTool()
        {
            Guid asmGuid = Guid.NewGuid();

            m_VmId = asmGuid.ToString();
        }

        //! Finish the command
        private protected override void finishCommand()
        {
            // Only the shared view model is finished here; the base class finishCommand is not
            // called.
            CRevSetIfcTypeManageVM.instance.finish();
            GC.KeepAlive( this );
        }
    }
}
