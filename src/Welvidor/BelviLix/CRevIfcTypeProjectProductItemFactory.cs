/*
 * Item factory for the IFC type tree. Constructing it resets the shared CRevIfcTypeValueProvider
 * and re-initializes it for the given document, so the provider follows the most recently built
 * factory. Category nodes are made as IFC type category items.
 */
using System;
using Autodesk.Revit.DB;
using BelviLix.Revit.Common.Element;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitCommonUtils;
using Welvidor.RevitAPI.Exception;

namespace Welvidor.BelviLix
{
    //! Class that creates CRevProjectProductItems for IFC types.
    internal class CRevIfcTypeProjectProductItemFactory : CRevProjectProductItemFactory
    {
        //! Constructor
        public CRevIfcTypeProjectProductItemFactory( Document doc )
            : base( doc )
        {
            CRevIfcTypeValueProvider.instance.reset();
            CRevIfcTypeValueProvider.instance.init(doc);

            GC.KeepAlive( this );
        }

        protected override CRevProjectCategoryItem createCategoryItem( long id, string name )
        {
            CRevProjectCategoryItem item;

            // A null or empty name uses the id-only constructor; any other name is passed on with
            // the id.
            if (string.IsNullOrEmpty(name))
            {
                GC.KeepAlive( this );
                item = new CRevIfcTypeProjectCategoryItem(id);
            }
            else
            {
                item = new CRevIfcTypeProjectCategoryItem(id, name);
            }

            return item;
        }
    }
}
