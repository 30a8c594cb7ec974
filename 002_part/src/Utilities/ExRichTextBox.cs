using System;
using System.Windows.Forms;

//RichTextBoxクラス dragdrop用のイベントを追加しました
namespace Utilities
{
	/// <summary>
	/// ExRichTextBox の概要の説明です。
	/// </summary>
	public class ExRichTextBox : System.Windows.Forms.RichTextBox
	{
		/// <summary>
		/// These public delegate fields hide the inherited GiveFeedback and DragLeave events.
		/// Handlers assigned here run before the base method raises the inherited event.
		/// </summary>
		public GiveFeedbackEventHandler GiveFeedback;
		public EventHandler DragLeave;
		#region RichTextBox関連
		/// <summary>
		/// Drag OverのEvent
		/// </summary>
		/// <param name="gfbevent"></param>
		protected override void OnGiveFeedback(System.Windows.Forms.GiveFeedbackEventArgs gfbevent)
		{
			// The field handler gets the same args object first, so any change it makes is visible
			// to subscribers of the inherited event.
			if(this.GiveFeedback != null)
			{
				this.GiveFeedback(this, gfbevent);
			}
			base.OnGiveFeedback(gfbevent);
		}
		/// <summary>
		/// DRAG OverのEvent
		/// </summary>
		/// <param name="drgevent"></param>
		protected override void OnDragOver(System.Windows.Forms.DragEventArgs drgevent)
		{
			// The other drag overrides only forward to the base, which leaves the inherited events
			// as the only hook for them.
			base.OnDragOver(drgevent);
		}
		/// <summary>
		/// Drap DropのEvent
		/// </summary>
		/// <param name="drgevent"></param>
		protected override void OnDragDrop(System.Windows.Forms.DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);
		}
		/// <summary>
		/// Drap　EnterＴのEvent
		/// </summary>
		/// <param name="drgevent"></param>
		protected override void OnDragEnter(System.Windows.Forms.DragEventArgs drgevent)
		{
			base.OnDragEnter(drgevent);
		}
		/// <summary>
		/// Drap　LeaveＴのEvent
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDragLeave(EventArgs e)
		{
			if(this.DragLeave != null)
			{
				this.DragLeave(this, e);
			}
			base.OnDragLeave(e);
		}
		
		/// <summary>
		/// Drag 中にキーを押した・マウスボタンを離した場合に起こるEvent
		/// </summary>
		/// <param name="qcdevent"></param>
		protected override void OnQueryContinueDrag(System.Windows.Forms.QueryContinueDragEventArgs qcdevent)
		{
			base.OnQueryContinueDrag(qcdevent);
		}
		#endregion
	}
}
