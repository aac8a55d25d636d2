/*
 * Block is a LINQ to SQL entity for the block table, plus static helpers that read, update and
 * delete blocks. Reads by id, by name and by reference name are cached in Utils.Cache under keys
 * prefixed with the current host. Update, Delete and RemoveFromContainer clear those entries so
 * later reads go back to the database. Container blocks list their children in their XML Data
 * content as "%%id%%" tokens. Deleting a container deletes its children recursively, and deleting
 * a child strips its token from the parent.
 */
#pragma warning disable 1591

namespace RaldaRel.OpenSource.Core
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;
	using System.Text.RegularExpressions;
	using System.Xml.Linq;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RENBELIX_Block")]
	public class Block : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name is reused for every PropertyChanging
		/// raise, so listeners are never told which property is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _BlockId;
		
		private int _BlockTypeId;
		
		private System.Xml.Linq.XElement _Data;
		
		private string _Name;

		private System.Xml.Linq.XElement _HeaderData;

		private System.Xml.Linq.XElement _Conditions;

		private EntitySet<DbPage> _DbPages;

		private EntitySet<BlockReference> _BlockReferences;
		
		private EntityRef<BlockType> _BlockType;
		
       
		/// <summary>
		/// Gets whether this block is a container block or not
		/// </summary>
		public bool IsContainer
		{
			get
			{
				// These are the same two types ToBlockContainerData accepts, so a true result
				// means that call will not throw because of the type.
				return BlockTypeId == (int)RaldaRel.OpenSource.Core.BlockTypeEnum.BlockContainer || BlockTypeId == (int)RaldaRel.OpenSource.Core.BlockTypeEnum.PageBlockContainer;
			}
		}

		/// <summary>
		/// Gets the Block identified by the id passed
		/// </summary>
		/// <param name="id">The id of the Block to retrieve</param>
		/// <returns>A Block object storing all the Block's details</returns>
		public static Block GetById(int id)
		{
			Block block = null;
			string blockIdCacheKey = Block.GetBlockIdCacheKey(id);
			// Nothing is cached when the lookup fails, so every call for a missing id goes to the
			// database again.
			if (null == Utils.Cache.Get(blockIdCacheKey))
			{
				try
				{
					using (RENBELIXDataContext dataContext = RENBELIXDataContext.GetDataContext())
					{
						DataLoadOptions loadOptions = new DataLoadOptions();
						// BlockType is eager-loaded because the block outlives the disposed
						// context in the cache, and a lazy load after disposal would fail.
						loadOptions.LoadWith<Block>(b => b.BlockType);
						dataContext.LoadOptions = loadOptions;
						// Single throws InvalidOperationException when no row or more than one row
						// matches.
						block = dataContext.Blocks.Single(b => b.BlockId == id);
						Utils.Cache.Insert(blockIdCacheKey, block);
					}
				}
				catch (Exception ex)
				{
					// The id is attached to the exception, and the bare throw keeps the original
					// stack trace.
					ex.HelpLink = String.Format("BlockId: {0}.", id);
					throw;
				}
			}
			else
			{
				block = (Block)Utils.Cache.Get(blockIdCacheKey); 
			}

			return block;
		}

		/// <summary>
		/// Get the cache key for the Block
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		private static string GetBlockIdCacheKey(int id)
		{
			// For host h and id 7 this gives "h_Block_Id_7". It shares the "h_Block" prefix with
			// the name and reference-name keys, so ClearCache() reaches all three kinds.
			return String.Format("{0}_Block_Id_{1}",
				SiteNavigation.GetHost(),
				id);
		}


		/// <summary>
		/// Clear the cache of the block with the id passed
		/// </summary>
		/// <param name="blockId"></param>
		public static void ClearCache(int blockId)
		{
			string blockIdCacheKey = Block.GetBlockIdCacheKey(blockId);
			Utils.Cache.Remove(blockIdCacheKey);

			// Name and reference-name entries cannot be traced back to an id from their keys, so
			// all of them are dropped whenever any one block's cache is cleared.
			ClearNamedBlockCache();

			ClearBlockReferenceNameCache();
		}

		/// <summary>
		/// Clear the whole cache for all blocks
		/// </summary>
		public static void ClearCache()
		{
			string matchString = String.Format("{0}_Block",
				SiteNavigation.GetHost());

			ClearCacheByStartWith(matchString);

			ClearNamedBlockCache();

			ClearBlockReferenceNameCache();
		}

		private static void ClearNamedBlockCache()
		{
			string matchString = String.Format("{0}_Block_Name_",
				SiteNavigation.GetHost());

			ClearCacheByStartWith(matchString);
		}

		/// <summary>
		/// Clear cache with start with the passed string
		/// </summary>
		/// <param name="match"></param>
		private static void ClearCacheByStartWith(string match)
		{
			// This walks every cache entry and removes those whose key starts with match, ignoring
			// case; each key is cast to string.
			System.Collections.IDictionaryEnumerator enumerator = Utils.Cache.GetEnumerator();
			while (enumerator.MoveNext())
			{
				DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
				if(((string)entry.Key).StartsWith(match, StringComparison.OrdinalIgnoreCase))
				{
					Utils.Cache.Remove((string)entry.Key);
				}
			}
		}

		/// <summary>
		/// Returns a Block object that was saved with the specific name
		/// </summary>
		/// <param name="name">Name of the Block as saved in the database</param>
		/// <returns>Returns a Block object with the Block's details or Null if not found in database</returns>
		public static Block GetByName(string name)
		{
			// With no default, a name that is not found returns null instead of inserting a row.
			return GetByName(name, null);
		}

		/// <summary>
		/// Returns a Block object that was saved with the specific name, if that Block type is not yet in the database
		/// it will store it from a default passed as a Block text input
		/// This operation is performed only once to insert the default into the database and will be performed later on the admin
		/// section to reflect target Block adjustments
		/// </summary>
		/// <param name="name">Name of the Block as saved in the database</param>
		/// <param name="defaultDataToCreate">Default data passed as a text Block</param>
		/// <returns>Returns a Block object with the Block's details</returns>
		public static Block GetByName(string name, Block defaultDataToCreate)
		{
			Block block = null;
			string blockNameCacheKey = String.Format("{0}_Block_Name_{1}",
				SiteNavigation.GetHost(),
				name);
			if (null == Utils.Cache.Get(blockNameCacheKey))
			{
				using (RENBELIXDataContext dataContext = RENBELIXDataContext.GetDataContext())
				{
					DataLoadOptions loadOptions = new DataLoadOptions();
					loadOptions.LoadWith<Block>(b => b.BlockType);
					dataContext.LoadOptions = loadOptions;
					try
					{
						// Single throws for both zero and several matches, so either case takes
						// the catch branch below.
						block = dataContext.Blocks.Single(b => b.Name == name);
					}
					catch (InvalidOperationException)
					{
						if (defaultDataToCreate == null)
						{
							// A null result is not cached, so a missing name is queried again on
							// each call.
							return null;
						}
						//if Block do not exists insert from defaults
						// Insert the default data
						block = defaultDataToCreate;
						// The caller's default object itself is inserted. After SubmitChanges its
						// BlockId is filled from the identity column (AutoSync.OnInsert).
						dataContext.Blocks.InsertOnSubmit(block);
						dataContext.SubmitChanges();
					}

					// The same instance is cached under the name key only. It is separate from the
					// id key and is removed through ClearNamedBlockCache.
					Utils.Cache.Insert(blockNameCacheKey, block);
				}
			}
			else
			{
				block = (Block)Utils.Cache.Get(blockNameCacheKey); 
			}

			return block;
		}

		/// <summary>
		/// Returns the BlockId of the BlockReference with this name. Single throws if there is no
		/// such reference, and nothing is cached in that case.
		/// </summary>
		public static int GetBlockIdByBlockReferenceName(string name)
		{
			int blockId = 0;
			string blockReferenceNameKey = String.Format("{0}_Block_GetIdByBlockReferenceName_{1}",
				SiteNavigation.GetHost(),
				name);
			if(null == Utils.Cache.Get(blockReferenceNameKey))
			{
				using (RENBELIXDataContext dataContext = RENBELIXDataContext.GetDataContext())
				{
					BlockReference blockReference = dataContext.BlockReferences.Single(b => b.Name == name);
					blockId = blockReference.BlockId;
					Utils.Cache.Insert(blockReferenceNameKey, blockId);
				}
			}
			else
			{
				// The cache holds the id as a boxed int, so it is unboxed here.
				blockId = (int)Utils.Cache.Get(blockReferenceNameKey); 
			}


			return blockId;
		}

		private static void ClearBlockReferenceNameCache()
		{
			string match = String.Format("{0}_Block_GetIdByBlockReferenceName_",
				SiteNavigation.GetHost());

			ClearCacheByStartWith(match);
		}

		/// <summary>
		/// Constructs the string representation of a token for a block
		/// It can be used to be replaced on a text
		/// </summary>
		/// <param name="blockId">Block id</param>
		/// <returns>The tokenized version</returns>
		public static string GetTokenized(int blockId)
		{
			// For example, block 42 gives "%%42%%". These tokens are what container content embeds
			// and what RemoveFromContainer and DeleteBlockContainerContent search for.
			return String.Format("{0}{1}{0}", "%%", blockId);
		}

		/// <summary>
		/// Updates the current Block object in the database, using the Block's update method
		/// </summary>
		public void Update()
		{
			// This instance may be detached (for example, taken from the cache), so the stored row
			// is loaded into a fresh context and the editable fields are copied onto it.
			using (RENBELIXDataContext dataContext = RENBELIXDataContext.GetDataContext())
			{
				// copy the data from the current Block into the attached Block
				Block original = dataContext.Blocks.Single(b => b.BlockId == this.BlockId);
				CopyTo(original);
				dataContext.SubmitChanges();
			}

			// The cache is cleared only after SubmitChanges succeeds, so a failed save leaves
			// cached entries in place.
			Block.ClearCache(this.BlockId);
		}

        /// <summary>
        /// Copies only Conditions, Data, HeaderData and Name. BlockId and BlockTypeId are left
        /// alone, so Update cannot change a block's identity or type.
        /// </summary>
        public void CopyTo(Block target)
        {
            target.Conditions = Conditions;
            target.Data = Data;
            target.HeaderData = HeaderData;
            target.Name = Name;
        }

		public BlockContainerData ToBlockContainerData()
		{
			Type t = null;
			switch ((BlockTypeEnum)this.BlockTypeId)
			{
				case BlockTypeEnum.BlockContainer:
					t = typeof(BlockContainerData);
					break;
				case BlockTypeEnum.PageBlockContainer:
					t = typeof(PageBlockContainerData);
					break;
			}

			// Any type other than the two container types leaves t null and ends here.
			if (null == t) throw new ApplicationException(string.Format("Block {0} is not a container type {1}.", this.BlockId, this.BlockTypeId));

			// Data is serialized to text and deserialized into the chosen type. A null Data makes
			// the ToString call throw.
			return (BlockContainerData)Utils.FromXml(t, this.Data.ToString());
		}

		public static bool Delete(int blockId, int? blockContainerId)
		{
			bool blockDeleted = false;
			using (RENBELIXDataContext dataContext = RENBELIXDataContext.GetDataContext())
			{
				// RemoveFromContainer runs even when this returns false, so the token is removed
				// from the container while the block itself is kept. One SubmitChanges then
				// commits both.
				blockDeleted = Block.Delete(dataContext, blockId, blockContainerId);
				Block.RemoveFromContainer(dataContext, blockId, blockContainerId);
				dataContext.SubmitChanges();
			}
			return blockDeleted;
		}

		/// <summary>
		/// Only queues changes on dc; the caller must call SubmitChanges. When called recursively,
		/// blockContainerId is the parent being deleted, so CanDelete ignores that parent's
		/// reference to the child.
		/// </summary>
		public static bool Delete(RENBELIXDataContext dc, int blockId, int? blockContainerId)
		{
			Block block = dc.Blocks.Single(b => b.BlockId == blockId);
			if (block.CanDelete(dc, blockContainerId))
			{
				if (block.IsContainer)
				{
					// Children are queued for deletion before the container itself.
					block.DeleteBlockContainerContent(dc);
				}

				// cleanup block references
				dc.BlockReferences.DeleteAllOnSubmit(block.BlockReferences);

				// delete
				dc.Blocks.DeleteOnSubmit(block);
				
				// The cache is cleared before the caller submits, so a failed submit still leaves
				// the entries cleared.
				Block.ClearCache(blockId);
				return true;
			}
			return false;
		}

		public static void RemoveFromContainer(RENBELIXDataContext dc, int blockId, int? blockContainerId)
		{

			// A block that has no container has no token to remove.
			if (!blockContainerId.HasValue) return;

			Block parent = dc.Blocks.Single(b => b.BlockId == blockContainerId);
			BlockContainerData data = parent.ToBlockContainerData();
			// Every occurrence is removed. With blockId 7, "a%%7%%b%%7%%" becomes "ab".
			data.Content = data.Content.Replace(Block.GetTokenized(blockId), "");
            // A new element is assigned, and the Data setter compares by reference, so the change
            // is tracked and saved by the caller's SubmitChanges.
            parent.Data = Utils.ToXElement(data);

            Block.ClearCache(blockContainerId.Value);
		}

		/// <summary>
		/// Returns false while any BlockReference points at this block, or while any block other
		/// than blockContainerId holds this block's token in its Data.
		/// </summary>
		private bool CanDelete(RENBELIXDataContext dc, int? blockContainerId)
		{
			if (BlockReferences != null && BlockReferences.Count > 0)
			{
				return false;
			}

			string tokenized = Block.GetTokenized(BlockId);
			var containers = from b in dc.Blocks
							 where (blockContainerId == null || b.BlockId != blockContainerId) && b.Data != null && b.Data.ToString().Contains(BlockId.ToString())
							 select b.Data;
			foreach (XElement c in containers)
			{
				// "%" has no special meaning in a regular expression, so this is a literal search
				// for the token.
				if (Regex.IsMatch(c.ToString(), tokenized))
				{
					return false;
				}
			}

			return true;
		}

		public void DeleteBlockContainerContent(RENBELIXDataContext dc)
		{
			// Splitting on "%%" turns "<p>%%12%%x%%5%%" into "<p>", "12", "x" and "5". Only the
			// all-digit pieces, 12 and 5, are treated as child ids.
			string[] blockIds = ToBlockContainerData().Content.Split(new string[] { "%%" }, StringSplitOptions.RemoveEmptyEntries);
            foreach(string s in blockIds)
            {
                if(Regex.IsMatch(s, @"^\d+$"))
                {
                    // A digit run too long for an int makes int.Parse throw OverflowException.
                    int subBlockId = int.Parse(s);
					// Children that are still referenced elsewhere fail CanDelete and are kept.
					// Their tokens do not need removing because the container itself is being
					// deleted.
					Block.Delete(dc, subBlockId, this.BlockId);
                }
                
            }
		}

		public Block()
		{
			// The attach and detach callbacks set or clear each child's Block back-reference when
			// it is added to or removed from these sets.
			this._DbPages = new EntitySet<DbPage>(new Action<DbPage>(this.attach_DbPages), new Action<DbPage>(this.detach_DbPages));
			this._BlockReferences = new EntitySet<BlockReference>(new Action<BlockReference>(this.attach_BlockReferences), new Action<BlockReference>(this.detach_BlockReferences));
			this._BlockType = default(EntityRef<BlockType>);
		}

		/// <summary>
		/// This is an identity column, filled from the database after an insert is submitted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="blockId", Storage="_BlockId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int BlockId
		{
			get
			{
				return this._BlockId;
			}
			set
			{
				// Events fire only on a real change. PropertyChanging is raised before the write
				// so the change tracker can capture the original value first.
				if ((this._BlockId != value))
				{
					this.SendPropertyChanging();
					this._BlockId = value;
					this.SendPropertyChanged("BlockId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="blockTypeId", Storage="_BlockTypeId", DbType="Int NOT NULL")]
		public int BlockTypeId
		{
			get
			{
				return this._BlockTypeId;
			}
			set
			{
				if ((this._BlockTypeId != value))
				{
					this.SendPropertyChanging();
					this._BlockTypeId = value;
					this.SendPropertyChanged("BlockTypeId");
				}
			}
		}

		/// <summary>
		/// UpdateCheck.Never keeps this XML column out of the optimistic concurrency comparison on
		/// update.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="data", Storage="_Data", DbType="Xml", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
		public System.Xml.Linq.XElement Data
		{
			get
			{
				return this._Data;
			}
			set
			{
				// XElement is compared by reference, so editing the existing element in place
				// raises no change notification; only assigning a different instance does.
				if ((this._Data != value))
				{
					this.SendPropertyChanging();
					this._Data = value;
					this.SendPropertyChanged("Data");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="name", Storage="_Name", DbType="NVarChar(256)")]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="headerData", Storage="_HeaderData", DbType="Xml", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
		public System.Xml.Linq.XElement HeaderData
		{
			get
			{
				return this._HeaderData;
			}
			set
			{
				if ((this._HeaderData != value))
				{
					this.SendPropertyChanging();
					this._HeaderData = value;
					this.SendPropertyChanged("HeaderData");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="conditions", Storage="_Conditions", DbType="Xml", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
		public System.Xml.Linq.XElement Conditions
		{
			get
			{
				return this._Conditions;
			}
			set
			{
				if ((this._Conditions != value))
				{
					this.SendPropertyChanging();
					this._Conditions = value;
					this.SendPropertyChanged("Conditions");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Block_DbPage", Storage="_DbPages", ThisKey="BlockId", OtherKey="BlockId")]
		public EntitySet<DbPage> DbPages
		{
			get
			{
				return this._DbPages;
			}
			set
			{
				// Assign replaces the set's contents, which calls the attach and detach callbacks.
				this._DbPages.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Block_BlockReference", Storage="_BlockReferences", ThisKey="BlockId", OtherKey="BlockId")]
		public EntitySet<BlockReference> BlockReferences
		{
			get
			{
				return this._BlockReferences;
			}
			set
			{
				this._BlockReferences.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="BlockType_Block", Storage="_BlockType", ThisKey="BlockTypeId", OtherKey="BlockTypeId", IsForeignKey=true)]
		public BlockType BlockType
		{
			get
			{
				return this._BlockType.Entity;
			}
			set
			{
				BlockType previousValue = this._BlockType.Entity;
				// The HasLoadedOrAssignedValue test makes the first assignment run even when it
				// equals the current (unloaded) value.
				if (((previousValue != value) 
							|| (this._BlockType.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._BlockType.Entity = null;
						// The block is removed from the old type's Blocks collection so both ends
						// of the association stay consistent.
						previousValue.Blocks.Remove(this);
					}
					this._BlockType.Entity = value;
					if ((value != null))
					{
						value.Blocks.Add(this);
						// The foreign key field is written directly, so BlockTypeId follows the
						// association without raising its own separate change events.
						this._BlockTypeId = value.BlockTypeId;
					}
					else
					{
						this._BlockTypeId = default(int);
					}
					this.SendPropertyChanged("BlockType");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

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

		private void attach_DbPages(DbPage entity)
		{
			this.SendPropertyChanging();
			// Called when a DbPage is added to DbPages, pointing the page back at this block.
			entity.Block = this;
		}

		private void detach_DbPages(DbPage entity)
		{
			this.SendPropertyChanging();
			// Called when a DbPage is removed from DbPages, clearing its back-reference.
			entity.Block = null;
		}

		private void attach_BlockReferences(BlockReference entity)
		{
			this.SendPropertyChanging();
			// Called when a BlockReference is added to BlockReferences, pointing the reference
			// back at this block.
			entity.Block = this;
		}

		private void detach_BlockReferences(BlockReference entity)
		{
			this.SendPropertyChanging();
			// Called when a BlockReference is removed from BlockReferences, clearing its
			// back-reference.
			entity.Block = null;
		}
	}
	
}
#pragma warning restore 1591
