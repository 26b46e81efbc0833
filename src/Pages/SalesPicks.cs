/*
 * Describes one sales pick line for data binding and a small item record pairing an item number
 * with an EAN, a unit of measure and a quantity per unit. Most properties are plain
 * auto-properties that raise no change notification. Only the DelBO command notifies the view: it
 * flips DelBackOrder and then raises changes for the two display properties derived from it.
 */
namespace NavWMS.Pages
{
	using System;

	using System.ComponentModel;

	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public class SalesLines : INotifyPropertyChanged
	{
		#region Propriétés Entête
        public string PickNo { get; set; }
        public string OrderNo { get; set; }
		public string LineNo { get; set; }
		public string No { get; set; }
		public string VariantCode { get; set; }
		public string Description { get; set; }
		public int OutQty { get; set; }
		public int QtyPerUOM { get; set; }
		public string UOM { get; set; }
		public string LocationCode { get; set; }
		public string PickBin { get; set; }
		public string Motif { get; set; }
		public int QtyToPick { get; set; }
		public int QtyPick { get; set; }
		public int QtyPicked { get; set; }
		public string PickBinInv { get; set; }
		public string OtherBinInv { get; set; }
		public string Inventory { get; set; }
		public string NextDate { get; set; }
		public bool TotalyPick { get; set; }
		public bool MaintainBackOrder { get; set; }

		public bool DelBackOrder { get; set; }

		public bool ShowBackOrder { get; set; }
		public bool Posted { get; set; }
		/// <summary>
		/// Read-only and derived from DelBackOrder: true gives "Red", false gives "Green".
		/// </summary>
		public string BackColor 
		{
			get
			{
				return (DelBackOrder ? "Red" : "Green");
			}
		}
		/// <summary>
		/// Follows the same flag as BackColor: true gives "Non", false gives "Oui".
		/// </summary>
		public string BackText
		{
			get
			{
				return (DelBackOrder ? "Non" : "Oui");
			}
		}

		public int Amount { get; set; }

		public System.Windows.Input.ICommand DelBO { get; set; } 

		public string PickInstructions { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public SalesLines()
        {
			//	DelBO		------------------------------------------------------

			this.DelBO = new Command((object obj) =>
			{
				if (this.DelBackOrder)
				{
					this.DelBackOrder = false;
				}
				else
				{
					this.DelBackOrder = true;
				}
				this.OnPropertyChanged("BackColor");
				this.OnPropertyChanged("BackText");
			});
		}

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }


		#endregion
	}

	public class ItemEAN
	{
		public String ItemNo { get; set; }
		public String EAN { get; set; }
		public String UOM { get; set; }
		public int QtyPer { get; set; }
	}
}
