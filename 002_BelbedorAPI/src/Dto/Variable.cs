using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
  /// <summary>
  /// Represents a variable in Belbedor.
  /// </summary>
  [Serializable]
  [DataContract]
  public class Variable
  {
    #region Public Properties

    /// <summary>
    /// Gets or sets the variable ObjectId.
    /// </summary>
    [DataMember]
    public int VariableId { get; set; }

    /// <summary>
    /// Gets or sets the variable name.
    /// </summary>
    [DataMember]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the variable description.
    /// </summary>
    [DataMember]
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the variable value.
    /// </summary>
    [DataMember]
    public string Value { get; set; }

    /// <summary>
    /// Gets or sets the variable's value's ObjectId.
    /// </summary>
    [DataMember]
    public int ValueObjectId { get; set; }

    /// <summary>
    /// Gets or sets the variable style id.
    /// </summary>
    [DataMember]
    public int StyleId { get; set; }

    /// <summary>
    /// Gets or sets the variable type.
    /// </summary>
    [DataMember]
    public VariableType VariableType { get; set; }

    /// <summary>
    /// Gets or sets the variable list of values
    /// </summary>
    [DataMember]
    public IList<string> ListOfValues { get; set; }

    /// <summary>
    /// Gets or sets the extended values details
    /// </summary>
    [DataMember]
    public IList<VariableListValue> ListOfValuesRelationships { get; set; }

    /// <summary>
    /// Gets or sets whether the variable is a variant criteria.
    /// </summary>
    [DataMember]
    public bool IsVariantCriteria { get; set; }

    /// <summary>
    /// Gets or sets whether the variable is a publish prompt.
    /// </summary>
    [DataMember]
    public bool IsPublishPrompt { get; set; }

    /// <summary>
    /// Gets or sets the publish prompt's priority.
    /// </summary>
    [DataMember]
    public int Priority { get; set; }

    /// <summary>
    /// Gets or sets whether a variable is hidden.
    /// </summary>
    [DataMember]
    public bool IsHidden { get; set; }

    /// <summary>
    /// Gets or sets whether a variable is multi select.
    /// </summary>
    [DataMember]
    public bool IsMultiSelect { get; set; }

    #region Custom variant options

    /// <summary>
    /// Gets or sets the variable's display name.
    /// </summary>
    [DataMember]
    public string DisplayName { get; set; }

    #endregion

    #endregion

    #region Constructor

    public Variable()
    {
      // Defaults to a text variable with empty lists so callers and deserialized copies start from
      // non-null collections.
      VariableType = Belbedor.API.Dto.VariableType.Text;
      ListOfValues = new List<string>();

      ListOfValuesRelationships = new List<VariableListValue>();
    }

    #endregion
  }
}
