/*
 * Describes one element as a set of filter keys (level, category, family, type, system, system
 * code, size, user code and product class) so that elements can be grouped and compared. Built
 * from a detailed element, it takes the category and user code; most other keys start empty and
 * are set through the properties. The name and id properties are computed on first read and then
 * cached. The nested comparer treats two items as equal when all nine keys match.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Common.Element;
using Welvidor.BelviLix.Interfaces;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix.Features.Common
{
  public class SelectionFilterItem
  {
    private string categoryName = null;
    private string levelName = null;
    private long levelId = 0;
    private string typeName = null;

    public SelectionFilterItem()
    {
    }

    public SelectionFilterItem(CRevDetailedElement cdElement)
    {
      // A null element throws ArgumentException. The element itself is stored as Type, and Family
      // is left null.
      DetailedElement = cdElement ?? throw new ArgumentException("detailed element is null");
      Level = null;
      Category = cdElement.element.Category;
      Type = cdElement.element;
      ProductClass = string.Empty;
      System = string.Empty;
      SystemCode = string.Empty;
      Size = string.Empty;
      var userCode = string.Empty;
      // UserCode stays an empty string unless the shared-parameter lookup writes a value into it.
      cdElement.Parameters.tryGetValue(SharedParam.SP_PG_USER_CODE_ID, ref userCode);
      UserCode = userCode;
      SymbolGroup = null;
      
      // Clearing these caches makes the name properties read from the values just assigned.
      categoryName = null;
      levelName = null;
      levelId = 0;
      typeName = null;
    }

    private CRevDetailedElement DetailedElement { get; set; }

    public Element Level { get; set; }

    public Category Category { get; set; }

    public string Family { get; set; }

    public Element Type { get; set; }
    
    public string System { get; set; }

    public string SystemCode { get; set; }

    public string UserCode { get; set; }

    public string SymbolGroup { get; set; }

    public string ProductClass { get; set; }

    public string Size { get; set; }

    /// <summary>
    /// The cache is filled on first read, so a later change to Category does not change the
    /// returned name.
    /// </summary>
    public string CategoryName
    {
      get
      {
        if (categoryName == null)
        {
          categoryName = Category?.Name ?? string.Empty;
        }

        return categoryName;
      }
    }

    public string LevelName
    {
      get
      {
        if (levelName == null)
        {
          levelName = Level?.Name ?? string.Empty;
        }

        return levelName;
      }
    }

    public long LevelId
    {
      get
      {
        // Zero marks an empty cache, so a lookup that returns 0 is repeated on every read.
        if (levelId == 0)
        {
          levelId = ElemId.GetValueOrInvalid(Level?.Id);
        }

        return levelId;
      }
    }

    public string TypeName
    {
      get
      {
        if (typeName == null)
        {
          typeName = Type?.Name ?? string.Empty;
        }

        return typeName;
      }
    }

    public SelectionFilterItem Clone()
    {
      var clone = new SelectionFilterItem();
      clone.CopyFrom(this);
      return clone;
    }

    /// <summary>
    /// SymbolGroup and DetailedElement are not copied.
    /// </summary>
    public void CopyFrom(SelectionFilterItem source)
    {
      Level = source.Level;
      Category = source.Category;
      Type = source.Type;
      System = source.System;
      SystemCode = source.SystemCode;
      Size = source.Size;
      UserCode = source.UserCode;
      ProductClass = source.ProductClass;
      Family = source.Family;
    }

    public class SelectionEqualityComparer : IEqualityComparer<SelectionFilterItem>
    {
      /// <summary>
      /// Two null items are equal, and so is a null item and an item whose nine keys are all null,
      /// because each ?. comparison gives null on both sides.
      /// </summary>
      public bool Equals(SelectionFilterItem x, SelectionFilterItem y)
      {
        if (x?.Level?.Id == y?.Level?.Id)
        {
          if (x?.Category?.Id == y?.Category?.Id)
          {
            if (x?.Family == y?.Family)
            {
              if (x?.Type?.Id == y?.Type?.Id)
              {
                if (x?.ProductClass == y?.ProductClass)
                {
                  if (x?.System == y?.System)
                  {
                    if (x?.SystemCode == y?.SystemCode)
                    {
                      if (x?.Size == y?.Size)
                      {
                        if (x?.UserCode == y?.UserCode)
                        {
                          return true;
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }

        return false;
      }

      public int GetHashCode(SelectionFilterItem obj)
      {
        int hashLevelId = obj.Level == null ? 0 : obj.Level.Id.GetHashCode();
        // Nullable XOR gives null once any term is null, so a null in any key after Level makes
        // the result 0; equal items have the same nulls, so they still get the same hash.
        int? hashCategoryId = hashLevelId ^ obj.Category?.Id?.GetHashCode();
        int? hashFamily = hashCategoryId ^ obj.Family?.GetHashCode();
        int? hashTypeId = hashFamily ^ obj.Type?.Id?.GetHashCode();
        int? hashProductClass = hashTypeId ^ obj.ProductClass?.GetHashCode();
        int? hashSystemCode = hashProductClass ^ obj.SystemCode?.GetHashCode();
        int? hashSize = hashSystemCode ^ obj.Size?.GetHashCode();
        int? hashUserCode = hashSize ^ obj.UserCode?.GetHashCode();
        int? hashSystem = hashUserCode ^ obj.System?.GetHashCode();
        return hashSystem ?? 0;
      }
    }
  }
}
