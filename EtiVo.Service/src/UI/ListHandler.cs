/*
 * Base class for a list editor that pairs a ListView with a set of edit controls and an optional
 * Remove button. Each row's Tag holds the ListItemHandler made for that row's settings object,
 * which is how a selected row leads back to its settings. Setup must run first: it hooks the
 * selection and Remove events and then fills the list. Picking a row goes through CurrentListItem,
 * which enables or disables the controls and loads the row's values. Subclasses supply the list,
 * the button, the source collection and what removing or editing means.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace EtiVo.Service.UI
{
	abstract internal class ListHandler
	{
		/// <summary>
		/// The selected row, or null when nothing is selected; it is only changed through the
		/// CurrentListItem setter.
		/// </summary>
		private ListViewItem m_current;
		abstract protected ListView ListView { get; }

		abstract protected Button RemoveButton	{ get; }

		abstract protected ICollection ItemCollection { get; }
		abstract protected ListItemHandler CreateListItemHandler( object o );
		abstract protected void Remove( object o );
		abstract protected void SetEditValues( object o );
		abstract protected Control[] GetControls();

		/// <summary>
		/// Adds one row per object in ItemCollection, in the collection's order; an empty
		/// collection leaves the list empty.
		/// </summary>
		virtual internal void Fill()
		{
			ListView.Items.Clear();
			ICollection c = ItemCollection;
			foreach( object o in c )
				this.PrivateAdd( o );
		}

		virtual protected void ItemChanged()
		{
		}

		/// <summary>
		/// Each call adds another pair of event handlers, so call it once per handler.
		/// </summary>
		virtual internal void Setup()
		{
			ListView.SelectedIndexChanged += new EventHandler( this.SelectedIndexChanged );
			if( this.RemoveButton != null )
				this.RemoveButton.Click +=new EventHandler( this.RemoveButton_Click );
			Refill();
		}

		internal void Refill()
		{
			ListView.Items.Clear();
			Fill();
			// Clearing the selection disables and blanks the edit controls after a reload.
			this.CurrentListItem = null;
		}

		internal ListViewItem CurrentListItem
		{
			get
			{
				return m_current;
			}

			set
			{
				// Cleared first so that any code run by ResetControls or SetEditValues that reads
				// CurrentListItem sees null and not the row being left.
				m_current = null;
				if( this.RemoveButton != null )
					this.RemoveButton.Enabled = value != null;
				this.ResetControls( value != null );
				if( value != null )
				{
					ListItemHandler i = (ListItemHandler) value.Tag;
					SetEditValues( i.Settings );
				}
				m_current = value;
				// Runs after m_current holds the new row, so overrides can read it.
				this.ItemChanged();
			}
		}


		internal ListItemHandler CurrentItemHandler
		{
			get
			{
				if( CurrentListItem == null ) 
					return null;
				return (ListItemHandler) CurrentListItem.Tag;
			}
		}

		internal object CurrentItem
		{
			get
			{
				if( this.CurrentItemHandler == null ) return null;
				return this.CurrentItemHandler.Settings;
			}
		}
		internal void RemoveCurrent()
		{
			if( m_current != null )
			{
				ListItemHandler i = (ListItemHandler) m_current.Tag;
				Remove( i.Settings );
				ListView.Items.Remove( this.m_current );
				this.CurrentListItem = null;
			}
		}
		
		/// <summary>
		/// The number of subitems is fixed when the row is created in PrivateAdd, so GetStrings
		/// must not return more entries than it did then, or SubItems[i] throws.
		/// </summary>
		internal void UpdateCurrent()
		{
			if( this.CurrentListItem != null )
			{
				string[] items = CurrentItemHandler.GetStrings();
				this.CurrentListItem.Text = items[0];
				for( int i=1; i < items.Length; i++ )
					this.CurrentListItem.SubItems[i].Text = items[i];
			}
		}

		private void SelectedIndexChanged( object sender, EventArgs e )
		{
			ListViewItem i = null;
			// With several rows selected, only the first counts; no selection gives null, which
			// disables the controls.
			if( ListView.SelectedItems.Count > 0 )
				i = ListView.SelectedItems[0];
			this.CurrentListItem = i;
		}

		private void RemoveButton_Click( object sender, EventArgs e )
		{
			this.RemoveCurrent();
		}

		private void ResetControls( bool enable )
		{
			foreach( Control c in GetControls() )
			{
				c.Enabled = enable;
				// Only text boxes are blanked; other controls keep their values and are just
				// enabled or disabled.
				if( c is TextBox )
					c.Text = "";
			}
		}

		/// <summary>
		/// Only the ListView is changed: storing the settings in the underlying collection is up to
		/// the caller.
		/// </summary>
		internal void Add( object settings )
		{
			ListViewItem i = this.PrivateAdd( settings );
			this.ListView.SelectedItems.Clear();
			// Selecting the new row raises SelectedIndexChanged, which makes it the current item
			// and loads its values into the controls.
			i.Selected = true;
		}

		private ListViewItem PrivateAdd( object settings )
		{
			ListItemHandler h = this.CreateListItemHandler( settings );
			ListViewItem i = new ListViewItem( h.GetStrings() );
			i.Tag = h;
			this.ListView.Items.Add( i );
			return i;
		}
	}
}
