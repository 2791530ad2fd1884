/*
 * Adds a product to the model as one fixed sequence of overridable steps, run by
 * performCommandTasks. The sequence picks a product and checks it, gets its installation data when
 * needed, loads its type and places it. selectProduct wraps the type of a picked family instance.
 * checkProductVisibility and isInstallationPossible can stop the command. installationDataNeeded
 * decides whether getInstallationData fills a stack-allocated CMrvDeviceInstallationInfo through a
 * pointer. loadProduct gives the type to place, and installProduct prompts the user to place it.
 * m_product is the state shared by these steps, and finishCommand disposes it unless
 * m_lineArrayInst is set. createFamily and isProjectInstallation are helpers for subclasses.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using CommonUtils;
using CQpd;
using Welvidor.RevitCommonUtils;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Welvidor.BelviLix
{
  public abstract class CExtAddProduct : CExtBaseCommand
  {
    private protected CRevProduct m_product = null;
    /// <summary>
    /// Keyed by a partClassId cast to int. The value says whether that part class is installed from
    /// the project; isProjectInstallation reads it.
    /// </summary>
    protected readonly Dictionary<int, bool> m_installSource = new Dictionary<int, bool>();
    protected int m_tgTextId = 0;
    protected int m_installationType = 0;
    protected bool m_lineArrayInst = false;
    private partClassId m_pcId;

    /// <summary>
    /// The product to add: the type of the product instance the user picks in the model.
    /// </summary>
    private protected virtual CRevProduct selectProduct()
    {
      // PickObject raises OperationCanceledException when the user cancels, so this method then
      // returns no value at all.
      Reference reference = m_uiDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "Select a product like the one to add");
      FamilyInstance instance = m_document.GetElement(reference.ElementId) as FamilyInstance;
      // A pick that is not a family instance, such as a wall, gives null, and performCommandTasks
      // then ends the command with false.
      return instance == null ? null : new CRevProduct(instance.Symbol);
    }

    /// <summary>
    /// Adds the selected product: checks that it shows and can be installed, asks its installation data
    /// when it needs it, loads its type and installs it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private protected override unsafe bool performCommandTasks()
    {
      m_product = selectProduct();
      // The null test must come first because checkProductVisibility reads m_product.category. The
      // || short-circuits, so the installation check runs only for a visible product.
      if (m_product == null || !checkProductVisibility() || !isInstallationPossible())
      {
        return false;
      }
      // The pointer to this local is valid only during the getInstallationData call. When no data
      // is needed, the struct keeps its default value.
      CMrvDeviceInstallationInfo installationInfo = new CMrvDeviceInstallationInfo();
      if (installationDataNeeded() && !getInstallationData(m_product, &installationInfo))
      {
        return false;
      }
      // The loaded type is written back onto the product so installProduct places that type. A
      // null type stops the command before installation.
      m_product.familySymbol = loadProduct(m_product);
      return m_product.familySymbol != null && installProduct(m_product);
    }

    /// <summary>
    /// The product's type in the project, ready to place.
    /// </summary>
    private protected virtual FamilySymbol loadProduct(CRevProduct product)
    {
      return product.familySymbol;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    private protected abstract unsafe bool getInstallationData(CRevProduct product, CMrvDeviceInstallationInfo* iData);

    public int tgTextId
    {
      get { return m_tgTextId; }
      set { m_tgTextId = value; }
    }

    private protected override void finishCommand()
    {
      // With m_lineArrayInst set, m_product is left undisposed here.
      if (!m_lineArrayInst)
      {
        if (m_product != null)
        {
          ((IDisposable)m_product).Dispose();
        }
      }

      GC.KeepAlive(this);
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    private protected virtual bool installProduct(CRevProduct product)
    {
      CRevProductInstaller productInstaller = new CRevProductInstaller(m_uiDocument, product);
      // A null id means nothing was placed, and the command reports failure. Otherwise the id is
      // not used further.
      ElementId instId = productInstaller.promptToInstall();
      if (instId == null)
      {
        GC.KeepAlive(this);
        return false;
      }
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private protected virtual bool isInstallationPossible()
    {
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private protected virtual bool installationDataNeeded()
    {
      return true;
    }

    private protected virtual FamilySymbol createFamily(CRevProduct product, CFamilyCreator creator)
    {
      CProductFamily productFamily = null;
      FamilySymbol symbol = null;

      // The product family is disposed once CreateFamily has returned, whether or not a symbol
      // came back. The symbol is created inside the document's currently active transaction, so a
      // caller must have one running.
      productFamily = product.createProductFamily();
      Transaction trans = CRevDocument.get(m_document).activeTransaction;
      symbol = creator.CreateFamily(productFamily, trans);

      if (productFamily != null)
      {
        ((IDisposable)productFamily).Dispose();
      }

      if (symbol != null)
      {
        GC.KeepAlive(this);
        return symbol;
      }
      GC.KeepAlive(this);
      return null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    private protected bool isProjectInstallation(partClassId pcId)
    {
      bool value = true;
      // Keys are unique, so at most one entry matches pcId and its stored value is returned. A
      // missing key gives false. Example: with {5: true}, pcId 5 gives true and pcId 7 gives
      // false.
      foreach (var DS in m_installSource)
      {
        if (DS.Key == (int)pcId && DS.Value == value)
        {
          GC.KeepAlive(this);
          return true;
        }
        else if (DS.Key == (int)pcId && DS.Value == false)
        {
          GC.KeepAlive(this);
          return false;
        }
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private protected virtual bool checkProductVisibility()
    {
      bool allVisible = false;
      // Only checkVisibility's result decides; the allVisible flag it sets is not read.
      bool retValue = CRevUtil.checkVisibility(m_document, m_product.category, ref allVisible);

      GC.KeepAlive(this);
      return retValue;
    }
  }
}
