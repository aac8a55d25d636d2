namespace RaldaRel.OpenSource.Core
{
	using System;
	using System.Data.Common;
	using Microsoft.Practices.EnterpriseLibrary.Data;
	using System.Data;
	using System.IO;
	
	/// <summary>
	/// Defines properties for the Binary.
	/// </summary>
	public class Binary : DbFileBase
	{
		#region Member Variables
		private int binaryId;
		private string name;
		private DateTime timeUpdated;
		private byte[] data;
		#endregion

		#region Properties
		
		/// <summary>
		/// Gets the Id.
		/// </summary>
		/// <value>
		/// The Id.
		/// </value>
		public int BinaryId
		{
			get
			{
				return binaryId;
			}
		}
		
		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public string Name
		{
			get
			{
				return name;
			}
		}
		
		/// <summary>
		/// Gets the timeUpdated.
		/// </summary>
		/// <value>
		/// The timeUpdated.
		/// </value>
		public DateTime TimeUpdated
		{
			get
			{
				return timeUpdated;
			}
		}
		
		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <value>
		/// The data.
		/// </value>
		public byte[] Data
		{
			get
			{
				return data;
			}
		}
		
		/// <summary>
		/// Name of the stored procedure handed to DbFileBase for this row's timestamp. Only the
		/// name is defined here.
		/// </summary>
		protected override string TimeStampProc
		{
			get
			{
				return "RENBELIX_Binary_GetTimeStamp";
			}
		}
		#endregion
		
		#region Instance Methods
		
		/// <summary>
		/// Inherited from DbFileBase.
		/// </summary>
		protected override string GetFilePath(string host)
		{
			return Utils.GetAppDataPath(host);
		}
		
		/// <summary>
		/// Inherited from DbFileBase.
		/// </summary>
		protected override void CreateFile(string host, object key, string localFileSpec)
		{
			// The key must be a boxed int, or this cast throws. Each call reads the full row, data
			// included, from the host's database.
			Binary b = Binary.Get(host, (int) key);
			// Overwrites any file already at localFileSpec.
			System.IO.File.WriteAllBytes(localFileSpec, b.Data);
		}
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Initializes the <see cref="Binary" />.
		/// </summary>
		public Binary()
		{
		}
		
		/// <summary>
		/// Initializes the <see cref="Binary" />.
		/// </summary>
		/// <param name="binaryId">The binaryId.</param>
		/// <param name="data">The data.</param>
		/// <param name="name">The name.</param>
		/// <param name="timeUpdated">The time updated.</param>
		public Binary(int binaryId, byte[] data, string name, DateTime timeUpdated)
		{
			this.binaryId = binaryId;
			this.data = data;
			this.name = name;
			this.timeUpdated = timeUpdated;
		}
		#endregion
		
		#region Static Methods
		#region Get
		
		/// <summary>
		/// Based on the id, returns all information under the Binary.
		/// </summary>
		public static Binary Get(string host, int binaryId)
		{
			Database database = DBController.CreateDatabase(host);
			// Enterprise Library fills the procedure's parameters by position, so the values must
			// follow its declared parameter order.
			DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Binary_Get", binaryId);
			
			using (IDataReader reader = database.ExecuteReader(dbCommand))
			{
				// The result of Read is not checked. If no row matches, the column reads below
				// throw instead of returning null. A DBNull column also makes its direct cast
				// throw.
				reader.Read();
				return new Binary((int)reader["binaryId"],
				                  (byte[])reader["data"],
				                  (string)reader["name"],
				                  (DateTime)reader["timeUpdated"]);
			}
		}
		#endregion
		
		#region Add
		/// <summary>
		/// Adds an instance of the <see cref="Binary" /> class to the database.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public static int Add(byte[] data, string name)
		{
			// Uses the default database, not a per-host one as Get does.
			Database database = DBController.CreateDatabase();
			DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Binary_Add",
			                                                    data, 
			                                                    name);
			// Convert is used rather than a cast because the scalar may come back as a numeric
			// type other than int.
			return Convert.ToInt32(database.ExecuteScalar(dbCommand));
		}
		#endregion
		
		#region Delete
		/// <summary>
		/// Deletes an instance of the <see cref="Binary" /> class from the database.
		/// </summary>
		/// <param name="binaryId">The binary id.</param>
		public static void Delete(int binaryId)
		{
			Database database = DBController.CreateDatabase();
			DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Binary_Delete", 
			                                                    binaryId);
			database.ExecuteScalar(dbCommand);
		}
		#endregion	
		#endregion
	}
}
