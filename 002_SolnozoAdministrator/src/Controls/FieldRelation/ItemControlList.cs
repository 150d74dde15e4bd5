namespace Solnozo.Administrator.Controls.FieldRelation
{
    /// <summary>
    /// Delegate setup for edit event.
    /// </summary>
    /// <param name="sender">Sender control</param>
    /// <param name="e">Item event</param>
	internal delegate void ItemEventHandler(object sender, ItemEventArgs e);

    /// <summary>
    /// Mode of an item control.
    /// </summary>
	internal enum ItemMode : int { View, Edit }
}
