/*
 * Holds the list of view items chosen for a level-of-detail selection and serializes it to XML
 * under a LODViewSelections root, with each item written as a View element.
 */
using Welvidor.BelviLix.Interop.SerializeXml;
using Welvidor.WPFAPI.ViewModels;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Welvidor.BelviLix.ViewModels
{
    [XmlRoot(ElementName = "LODViewSelections")]
    public class CRevLODViewSelections : CRevSerializeXmlBase, ICloneable
    {
        #region Public properties
        [XmlElement(ElementName = "View", IsNullable = false)]
        public List<SimpleItemVM> SelectedViews { get; set; }
        #endregion

        #region Constructors

        public CRevLODViewSelections()
        {
        }
        #endregion

        /// <summary>
        /// Builds a new list holding the same item references, so adding or removing items in the
        /// clone leaves this instance's list unchanged, while the items themselves stay shared.
        /// </summary>
        public new object Clone()
        {
            return new CRevLODViewSelections
            {
                SelectedViews = new List<SimpleItemVM>(SelectedViews)
            };
        }
    }
}
