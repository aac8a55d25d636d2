/*
 * Holds a category's path, id, featured flag and featured sort order, and builds a dictionary of
 * these from Category objects keyed by each CategoryId.
 */
namespace RaldaRel.OpenSource.Core
{
  using System;
  using System.Collections.Generic;

  [Serializable()]
  public class CategoryInformation
  {
    /// <summary>
    /// Path and id are set only by the constructor and have no setters, while the featured flag and
    /// sort order can be changed afterwards.
    /// </summary>
    private string path;
    private int id;

    private int featureSortOrder;
    public int FeatureSortOrder
    {
      get { return featureSortOrder; }
      set { featureSortOrder = value; }
    }

    private bool isFeatured;
    public bool IsFeatured
    {
      get { return isFeatured; }
      set { isFeatured = value; }
    }

    public string Path
    {
      get { return path; }
    }

    public int Id
    {
      get { return id; }
    }

    public CategoryInformation(string path, int id, bool isFeatured, int featureSortOrder)
    {
      this.path = path;
      this.id = id;
      this.isFeatured = isFeatured;
      this.featureSortOrder = featureSortOrder;
    }

    /// <summary>
    /// Returns a list of CategoryInformation from categories
    /// </summary>
    /// <param name="categories"></param>
    /// <returns></returns>
    public static Dictionary<int, CategoryInformation> GetFromCategory(ICollection<Category> categories)
    {
      Dictionary<int, CategoryInformation> ret = new Dictionary<int, CategoryInformation>();
      // An empty collection gives an empty dictionary; a null one throws when enumerated.
      foreach (Category cat in categories)
      {
        // Dictionary.Add throws ArgumentException if two categories share a CategoryId, so the
        // whole call fails rather than keeping one.
        ret.Add(cat.CategoryId, new CategoryInformation(cat.FullPath, cat.CategoryId, cat.IsFeatured, cat.FeaturedSortOrder));
      }
      return ret;
    }
  }
}
