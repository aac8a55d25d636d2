#pragma warning disable 1591

namespace RaldaRel.OpenSource.Core
{
	using System.Data.Linq.Mapping;
	using System.Data.Linq;
	using System.ComponentModel;
	using System;
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RENBELIX_Block_Reference")]
	public class BlockReference : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _BlockId;
		
		private string _Name;
		
		private int _RefCount;
		
		private EntityRef<Block> _Block;
		
		public BlockReference()
		{
			this._Block = default(EntityRef<Block>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BlockId", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int BlockId
		{
			get
			{
				return this._BlockId;
			}
			set
			{
				if ((this._BlockId != value))
				{
					if (this._Block.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._BlockId = value;
					this.SendPropertyChanged("BlockId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(256) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RefCount", DbType="Int NOT NULL")]
		public int RefCount
		{
			get
			{
				return this._RefCount;
			}
			set
			{
				if ((this._RefCount != value))
				{
					this.SendPropertyChanging();
					this._RefCount = value;
					this.SendPropertyChanged("RefCount");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Block_BlockReference", Storage="_Block", ThisKey="BlockId", OtherKey="BlockId", IsForeignKey=true)]
		public Block Block
		{
			get
			{
				return this._Block.Entity;
			}
			set
			{
				Block previousValue = this._Block.Entity;
				if (((previousValue != value) 
							|| (this._Block.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Block.Entity = null;
						previousValue.BlockReferences.Remove(this);
					}
					this._Block.Entity = value;
					if ((value != null))
					{
						value.BlockReferences.Add(this);
						this._BlockId = value.BlockId;
					}
					else
					{
						this._BlockId = default(int);
					}
					this.SendPropertyChanged("Block");
				}
			}
		}
		
		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
#pragma warning restore 1591
