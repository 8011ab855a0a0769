/*
 * Keeps an ordered list of ClassModel objects, together with group-level package, file path and
 * description attributes, for XML serialization. Each list method passes its work straight to the
 * one backing list. The Classes property exposes that same list, so the XML serializer, the
 * indexer and foreach all see the same members. Replacing Classes swaps out the backing list, and
 * earlier references to the old list then no longer track the group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass
{
  /// <summary>
  /// Class modeling all of the matters of a class model group.
  /// </summary>
  [XmlType(TypeName = "ClassGroup")]
  public class ClassModelGroup
  {
    #region DATA_STORAGE
    private List<ClassModel> storage = new List<ClassModel>();
    #endregion

    public void Add(ClassModel item)
    {
      this.storage.Add(item);
    }

    public void Clear()
    {
      this.storage.Clear();
    }

    public bool Contains(ClassModel item)
    {
      return this.storage.Contains(item);
    }

    public void CopyTo(ClassModel[] array, int arrayIndex)
    {
      this.storage.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// This public GetEnumerator lets foreach walk the group in insertion order, even though the
    /// class declares no enumerable interface.
    /// </summary>
    public IEnumerator<ClassModel> GetEnumerator()
    {
      return this.storage.GetEnumerator();
    }

    public int IndexOf(ClassModel item)
    {
      return this.storage.IndexOf(item);
    }

    public void Insert(int index, ClassModel item)
    {
      // Index may equal Count to append; a larger index makes List throw
      // ArgumentOutOfRangeException.
      this.storage.Insert(index, item);
    }

    public bool Remove(ClassModel item)
    {
      // Removes only the first equal item and returns false when no item matches.
      return this.storage.Remove(item);
    }

    public void RemoveAt(int index)
    {
      this.storage.RemoveAt(index);
    }

    #region PROPERTY_ACCESS_METHODS
    /// <summary>
    /// Property Package
    /// </summary>
    [XmlAttribute(AttributeName = "package")]
    public string Package { get; set; }
    /// <summary>
    /// Property Filepath
    /// </summary>
    [XmlAttribute(AttributeName = "filepath")]
    public string Filepath { get; set; }
    [XmlAttribute(AttributeName = "description")]
    public string Description { get; set; }
    /// <summary>
    /// Property ClassModel
    /// </summary>
    public ClassModel this[int index]
    {
      get { return storage[index]; }
      set { storage[index] = value; }
    }
    /// <summary>
    /// Property Count
    /// </summary>
    public int Count
    {
      get { return storage.Count; }
    }
    /// <summary>
    /// Property Classes
    /// </summary>
    [XmlElement(ElementName = "Classes")]
    public List<ClassModel> Classes
    {
      get { return storage; }
      set { storage = value; }
    }
    #endregion
  }
}
