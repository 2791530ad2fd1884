/*
 * Builds the FR dataset's product tree from families and assembly types. fetchElementsOfCategory
 * collects a category's families from the family tree manager, together with the assembly types of
 * that category that pass isAssemblyTypeSupported. createProductItem turns each collected element
 * into a tree item. A family becomes a product item or a category node, with one child per symbol.
 * An assembly type becomes a category node holding one product item. Families are filtered by part
 * type against the list given to the constructor, and assembly types are read once when the
 * factory is built, so types added after that are not seen.
 */
using System;
using Autodesk.Revit.DB;
using BelviLix.Revit.Common.Element;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitCommonUtils;
using Welvidor.RevitAPI.Exception;
using System.Collections.Generic;

namespace Welvidor.BelviLix
{
    //! Class that creates CRevProjectProductItems for the FR dataset.
    internal class CRevFRProjectProductItemFactory : CRevProjectProductItemFactory
    {
        //! Constructor
        public CRevFRProjectProductItemFactory( Document doc, List< int > partTypes )
            : base( doc )
        {
            // Kept by reference; createProductItem drops any family whose first symbol has a
            // nonzero part type missing from this list.
            m_partTypes = partTypes;
            // Every assembly type in the document is read once here and filtered by category on
            // each fetchElementsOfCategory call.
            m_asmTypes = ElementIterGeneric.ElementTypes< AssemblyType >( m_document );
            GC.KeepAlive( this );
        }

        //! Creates a CRevProjectProductItem from the element.
        /*!
            \param elem Element whose CProjectProduct structure is to be created.
            \return Created structure or null if the element could not be converted into CProjectProduct representation.
         */
        protected override CRevProjectItem createProductItem( Element elem )
        {
            if( elem == null )
            {
                // A null element is rejected outright; any non-null element that is neither a
                // Family nor an AssemblyType yields null at the end.
                throw new ArgumentNullException( "elem" );
            }
            Family fam = elem as Family;
            if( fam != null )
            {
                // A family without symbols gives no item and so drops out of the tree.
                if( fam.HasSymbols() == false )
                {
                    GC.KeepAlive( this );
                    return null;
                }

                // The part type, and the family item's user code and manufacturer, are read from
                // this one symbol; each child below reads its own.
                FamilySymbol fs = fam.LookupSymbol();
                // Zero counts as no part type: such a family is kept whatever m_partTypes holds.
                // Example: with m_partTypes {3, 5}, a part type of 5 is kept, 7 returns null and 0
                // is kept.
                int partType = 0;
                CElementParameters.tryGetValue( fs,
                                                CParamId.paramid_part_type,
                                                out partType );
                if( ( partType != 0 ) &&
                    ( m_partTypes.Contains( partType ) == false ) )
                {
                    GC.KeepAlive( this );
                    return null;
                }

                CRevProjectItem item = null;
                // One string is reused for every parameter read below, and each property is set
                // only when its read succeeds.
                string s = string.Empty;
                // If it's a component type, create product item...
                if( CRevFRProjectProductItem.isComponentType( fs ) )
                {
                    // If it has instances then place the family item at 
                    // product level and if not then place it at category
                    // level.
                    bool hasInstances = false;
                    // One placed symbol is enough to mark the whole family as having instances, so
                    // the scan stops at the first one.
                    foreach( FamilySymbol fsItem in fam.Symbols() )
                    {
                        if( familyTreeManager.HasInstance( fsItem ) )
                        {
                            hasInstances = true;
                            break;
                        }
                    }

                    CRevFRProjectProductItem projItem = new CRevFRProjectProductItem( fam, hasInstances );

                    // Set the filter property for the user code.
                    if( CElementParameters.tryGetValue( fs,
                                                        CSharedParamId.sharedparam_user_code,
                                                        ref s ) )
                    {
                        projItem.userCode = s;
                    }
                    if( CElementParameters.tryGetValue( fs,
                                                        CParamId.paramid_manufacturer,
                                                        out s ) )
                    {
                        projItem.manufacturer = s;
                    }

                    item = projItem;
                }
                else // ...otherwise, create category node
                {
                    // Non-component families become plain category nodes, keyed by the family's id
                    // value and named after it; they still receive symbol children below.
                    item = new CRevProjectCategoryItem( ElemId.GetValue( fam.Id ), fam.Name );
                }

                // Create child items
                
                foreach( FamilySymbol fsItem in fam.Symbols() )
                {
                    // Every symbol becomes a child with its own instance flag and its own user
                    // code and manufacturer, whether the parent is a product item or a category
                    // node.
                    CRevFRProjectProductItem item_fs =
                        new CRevFRProjectProductItem( fsItem,
                                                      this.familyTreeManager.HasInstance( fsItem ) );

                    // Set the filter property for the user code.
                    if( CElementParameters.tryGetValue( fsItem,
                                                        CSharedParamId.sharedparam_user_code,
                                                        ref s ) )
                    {
                        item_fs.userCode = s;
                    }
                    if( CElementParameters.tryGetValue( fsItem,
                                                        CParamId.paramid_manufacturer,
                                                        out s ) )
                    {
                        item_fs.manufacturer = s;
                    }

                    item.addChild( item_fs );
                }

                GC.KeepAlive( this );
                return item;
            }

            AssemblyType asmType = elem as AssemblyType;
            if( asmType != null )
            {
                // An assembly type gives a category node named after the type with exactly one
                // child, built from the same type and given true where family items get their
                // HasInstance result.
                CRevProjectItem item = new CRevProjectCategoryItem( ElemId.GetValue( asmType.Id ),
                                                                    asmType.Name );

                item.addChild( new CRevFRProjectProductItem( asmType, true ) );

                GC.KeepAlive( this );
                return item;
            }

            return null;
        }

        public CRevProjectItem createProductItem( Family fam )
        {
            // The cast makes the call resolve to the Element overload above; without it this
            // method would call itself.
            CRevProjectItem item = createProductItem( fam as Element );
            return item;
        }

        protected override List< CRevProjectProductItem > createGroupedProducts( Element elem )
        {
            throw new InvalidOperationException( "Not implemented" );
        }

        protected override List< Element > fetchElementsOfCategory( BuiltInCategory cat )
        {
            List< Element > elements = new List< Element >();
            
            // Standard product families
            List< Family > fams = familyTreeManager.Families( m_document, cat );
            // Null lists and null entries are skipped, so the result holds only real elements,
            // families first and then assembly types.
            if( fams != null )
            {
                foreach( Family fam in fams )
                {
                    if( fam == null ) continue;
                    elements.Add( fam );
                }
            }

            // Assembly product families
            if( m_asmTypes != null )
            {
                foreach( AssemblyType asmType in m_asmTypes )
                {
                    if( asmType == null ) continue;
                    // An assembly type is kept only if it is in the requested category and
                    // isAssemblyTypeSupported accepts it; the category test runs first.
                    if( CRevAssemblyType.categoryOf( asmType ) != cat ) continue;
                    if( isAssemblyTypeSupported( asmType ) == false ) continue;
                    elements.Add( asmType );
                }
            }
            GC.KeepAlive( this );
            return elements;
        }

        //! Is the assembly type supported based on conduit parts
        /*!
            \param asmType Assembly type
            \return True if no conduit parts that are not supported
         */
        protected virtual bool isAssemblyTypeSupported( AssemblyType asmType )
        {
            if( asmType == null )
            {
                // A null type is unsupported rather than an error, unlike the null check in
                // createProductItem.
                return false;
            }

            CRevAssemblyType item = CRevAssemblyType.get( asmType );
            // Exactly one conduit part is required; zero, or two or more, rejects the type before
            // categories are looked at.
            if( item.getPartClassCount( Magi.PartClassId.cpartclass_conduit ) != 1 )
            {
                GC.KeepAlive( this );
                return false;
            }

            // After the conduit check, the type is accepted if at least one of these ten device
            // and fixture categories occurs in it. Example: one conduit and one lighting fixture
            // passes; one conduit with none of these categories fails; two conduits fail at the
            // check above.
            BuiltInCategory[] supportedPartClasses = new BuiltInCategory[]
                                                 {
                                                     BuiltInCategory.OST_CommunicationDevices,
                                                     BuiltInCategory.OST_DataDevices,
                                                     BuiltInCategory.OST_ElectricalEquipment,
                                                     BuiltInCategory.OST_ElectricalFixtures,
                                                     BuiltInCategory.OST_FireAlarmDevices,
                                                     BuiltInCategory.OST_LightingDevices,
                                                     BuiltInCategory.OST_LightingFixtures,
                                                     BuiltInCategory.OST_NurseCallDevices,
                                                     BuiltInCategory.OST_SecurityDevices,
                                                     BuiltInCategory.OST_TelephoneDevices
                                                 };

            bool categoryFound = false;

            foreach( BuiltInCategory cat in supportedPartClasses )
            {
                if( item.getCategoryCount( cat ) > 0 )
                {
                    categoryFound = true;
                    break;
                }
                else
                {
                    continue;
                }
            }

            // Not a supported part class
            if( categoryFound == false )
            {
                GC.KeepAlive( this );
                return false;
            }

            return true;
        }

        private List< int > m_partTypes;
        private List< AssemblyType > m_asmTypes;
    }
}
