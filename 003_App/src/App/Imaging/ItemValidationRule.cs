using System.Collections.Generic;
using System.Linq;

namespace App.Imaging {
/// <summary>
/// Validation rule for a string must not be a duplicate
/// </summary>
public sealed class ItemValidationRule : ExportOperation {
    private readonly string fieldName;
    private readonly List<ChoiceItem> items;
    public ItemValidationRule(string fieldName, IEnumerable<ChoiceItem> existingItems) {
        // Copies the items once, so later changes to the source sequence do not affect validation;
        // a null sequence stays null.
        items = existingItems != null ? existingItems.ToList() : null;
        this.fieldName = fieldName;
    }

    /// <summary>
    /// Describes the validation rule that is to be applied
    /// </summary>
    public override string FormatDescription {
        // The message uses only placeholder index 1, so the caller must supply at least two format
        // arguments.
        get { return "\"{1}\" is already used."; }
    }

    public override bool Validate() {
        string error;
        // The uniqueness check runs only when the text lookup succeeds; otherwise validation
        // fails.
        return ExportOperation.TryGetText(ResourceStrings.Get(40548077), "-?-", out error, fieldName + " Value") && ValidationHelpers.IsUnique(items, fieldName, error);
    }
}
}
