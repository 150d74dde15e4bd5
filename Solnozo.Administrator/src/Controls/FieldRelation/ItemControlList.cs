namespace Solnozo.Administrator.Controls.FieldRelation
{
    /// <summary>
    /// Delegate setup for edit event.
    /// </summary>
    /// <param name="sender">Sender control</param>
    /// <param name="e">Item event</param>
	internal delegate void ItemEventHandler(object sender, ItemEventArgs e);

    /// <summary>
    /// Outcome of an action: success flag and the message to show.
    /// </summary>
	internal sealed class ItemEventArgs : System.EventArgs
	{
		public bool IsSuccess { get; private set; }
		public string Message { get; private set; }

		public ItemEventArgs(bool isSuccess, string message)
		{
			IsSuccess = isSuccess;
			Message = message;
		}
	}

    /// <summary>
    /// Mode of an item control.
    /// </summary>
	internal enum ItemMode : int { View, Edit }
}
