/*
 * Converts rigid pipes to flex pipes, first making sure the document has a 3D view the command can
 * use. performCommandTasks calls init, which looks for an orthographic, unlocked 3D view that the
 * user may edit. If it finds none, init creates a temporary isometric view in its own committed
 * transaction. performCommandTasks then runs RigidToFlexPipe.convert. The field m_temporary3DView
 * links init to finishCommand, which deletes that temporary view in a second transaction before
 * handing over to the base class.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

using Welvidor;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Utility;
using Welvidor.BelviLixProperties;
using Welvidor.BelviLix.Features.Piping;
using Welvidor.BelviLix.Command;
using Welvidor.RevitAPI.Element;
using MCREV;
using MCREV_Interop;

namespace Welvidor.BelviLix
{
   [ARevDatasetDemand(true)]
   [CommandId(CommandId.PipeWorkToFlexPipe)]
   [Regeneration(RegenerationOption.Manual)]
   [Transaction(TransactionMode.Manual)]
   [ARevVirtualDbCategories(BuiltInCategory.OST_FlexPipeCurves)]
   [Journaling(JournalingMode.NoCommandData)]
   public class CExtRigidToFlexPipe : CExtBaseCommand
   {
      /// <summary>
      /// m_temporary3DView starts as null, so finishCommand deletes nothing unless init created a
      /// view.
      /// </summary>
      public CExtRigidToFlexPipe()
      {
         m_cmdDefaultTxt = "Convert to Flex pipe";
         m_temporary3DView = null;
         m_cmdLngId = 74403;
      }
      protected virtual void init()
      {
         m_RigidToFlexPipeImp = new RigidToFlexPipe(m_uiApplication);
         View temporary3DView = null;
         View3D view3D = null;

         // Only 3D view instances are collected here; the loop below decides whether any of them
         // can be used as it is.
         var viewList = ElementIter.ViewInstances(m_document, BuiltInCategory.OST_Views, ViewType.ThreeD);
         Boolean editPermissionExists = false;
         // The loop never stops early. editPermissionExists can only turn from false to true, so a
         // single usable view is enough.
         foreach (Autodesk.Revit.DB.View view in viewList)
         {
            view3D = view as View3D;
            if (view3D != null)
                if (view3D.IsPerspective == false && view3D.IsLocked == false)
                {
                   CRevElement elem = null;
                   // Each orthographic, unlocked view is wrapped so its edit permission can be
                   // read. If the wrapper comes back null, that view is skipped.
                   elem = CRevElementFactory.instance.createDetailedElement(view);
                   if (Object.ReferenceEquals(elem, null) == false)
                   {
                      if (elem.PermissionToEdit == true)
                         editPermissionExists = true;
                   }
                }
         }
         
         // Example: there are two 3D views, one perspective and one locked. The flag stays false,
         // so a temporary view is created even though viewList is not empty.
         if (viewList.Count == 0 || !editPermissionExists)
         {
            // we need to create temporary 3D view, create iso 3d view
            Autodesk.Revit.DB.Transaction transaction = null;
            Autodesk.Revit.DB.ViewFamilyType iso3DViewFamilyType = null;

            IList<Autodesk.Revit.DB.ViewFamilyType> viewFamilyTypes;
            viewFamilyTypes = ElementIterGeneric.Elements<Autodesk.Revit.DB.ViewFamilyType>(m_document);

            // Takes the first view family type in the ThreeDimensional family.
            foreach (var curType in viewFamilyTypes)
            {
               if (curType.ViewFamily == Autodesk.Revit.DB.ViewFamily.ThreeDimensional)
               {
                  iso3DViewFamilyType = curType;
                  break;
               }
            }

            // The view is created and committed in its own transaction, so it already exists in
            // the document before the conversion starts.
            using (Autodesk.Revit.DB.Transaction isoTransation = new Autodesk.Revit.DB.Transaction(m_document, "Create 3D View"))
            {
               transaction = isoTransation;
               isoTransation.Start();

               // create a new isometric 3d view.
               temporary3DView = Autodesk.Revit.DB.View3D.CreateIsometric(m_document, iso3DViewFamilyType.Id);

               // The name comes from the localized string table, with an English fallback.
               string viewName = CRevString.localStr(61011, "Temporary 3D View");
               temporary3DView.Name = viewName;
               isoTransation.Commit();

               // Storing the wrapper here is what tells finishCommand that there is a view to
               // delete.
               m_temporary3DView = CRevElementFactory.instance.createDetailedElement(temporary3DView);
            }
         }
         GC.KeepAlive(this);
      }
      
      /// <summary>
      /// Deletes the temporary 3D view, if init made one, and then runs the base class's finishing
      /// steps.
      /// </summary>
      private protected override void finishCommand()
      {
         Autodesk.Revit.DB.Element rvtView = null;
         // delete temporary 3D view
         if (m_temporary3DView != null)
         {
            Autodesk.Revit.DB.Transaction transaction = null;
            using (Autodesk.Revit.DB.Transaction delete3DViewTransaction = new Autodesk.Revit.DB.Transaction(m_document, "Delete temporary 3D View"))
            {
               transaction = delete3DViewTransaction;

               delete3DViewTransaction.Start();
               rvtView = null;
               // If the stored element is no longer a valid object, the view is looked up again by
               // its 64-bit id. If that lookup returns null, nothing is deleted.
               if (!m_temporary3DView.element.IsValidObject)
               {
                  rvtView = m_document.GetElement(ElemId.Create(m_temporary3DView.Id64));
               }
               else
               {
                  rvtView = m_temporary3DView.element;
               }
               if (rvtView != null)
                  m_document.Delete(rvtView.Id);

               delete3DViewTransaction.Commit();
               // Cleared after the commit, so a later call does not try to delete the same view
               // again.
               m_temporary3DView = null;
            }
         }
         base.finishCommand();
      }

      /// <summary>
      /// Converts the selected pipes, or those the user picks, to flex pipes.
      /// </summary>
      private protected override bool performCommandTasks()
      {
         // init must run first, because it creates the RigidToFlexPipe instance that convert is
         // called on.
         init();
         return m_RigidToFlexPipeImp.convert();
      }

      private Boolean m_executeStatus;
      private Boolean m_settingStatus;
      private Boolean m_confChanged;
      private Boolean m_forceInit;
      private Boolean m_saveSettings;
      private int m_cmdLngId;
      private string m_cmdDefaultTxt;
      private Boolean m_cancelOperation;
      /// <summary>
      /// Created in init; it stays null until performCommandTasks has run.
      /// </summary>
      private RigidToFlexPipe m_RigidToFlexPipeImp;
      /// <summary>
      /// Holds the temporary 3D view made in init. It stays null when an editable 3D view already
      /// existed.
      /// </summary>
      private CRevDetailedElement m_temporary3DView;
   }
}
