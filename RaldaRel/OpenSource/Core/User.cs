using System;
using System.Data;
using System.Data.Common;
using System.Web;
using System.Web.Security;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
	/// <summary>
	/// Represents a user.
	/// </summary>
	public class User : ILoadFromDataRow
	{
		/// <summary>
		/// Only LoadFromDataRow sets the read-only fields. The settable ones are changed in memory
		/// only.
		/// </summary>
		private int userId;
		private string userName;
		private DateTime created;
		private string email;
		private bool newsLetter;
		private int? referralId;
		private string otherReferralSource;
		private Address address;

		/// <summary>
		/// Gets unique user ID.
		/// </summary>
		public int UserId { get { return userId; } }

		/// <summary>
		/// Gets the user name.
		/// </summary>
		public string UserName { get { return userName; } }

		/// <summary>
		/// Gets the date and time when the user was created.
		/// </summary>
		public DateTime Created { get { return created; } }

		/// <summary>
		/// Gets user's email.
		/// </summary>
		public string Email { get { return email; } }

		/// <summary>
		/// Gets or sets flag that indicates whether user wants to receive newsletter or not.
		/// </summary>
		public bool NewsLetter { get { return newsLetter; } set { newsLetter = value; } }

		/// <summary>
		/// Gets or sets the ID of Referral. which was how the user knows about the site.
		/// </summary>
		public int? ReferralId { get { return referralId; } set { referralId = value; } }

		/// <summary>
		/// Gets or sets the other source other than a referral. Only set when User.ReferralId == -1.
		/// </summary>
		public string OtherReferralSource { get { return otherReferralSource; } set { otherReferralSource = value; } }

		/// <summary>
		/// Gets or sets user's addres.
		/// </summary>
		public Address Address { get { return address; } set { this.address = value; } }

		/// <summary>
		/// Gets MembershipUser entity.
		/// </summary>
		public MembershipUser MembershipUser
		{
			// Each read calls the membership provider again; nothing is cached.
			get { return Membership.GetUser(userName); }
		}

		/// <summary>
		/// Gets an array of roles that the user belongs to.
		/// </summary>
		public string[] RoleList
		{
			// Each read calls the roles provider again.
			get { return Roles.GetRolesForUser(userName); }
		}
		/// <summary>
		/// Initialize a new instance of User class.
		/// </summary>
		public User()
		{
		}

		/// <summary>
		/// Loads value of this instance from a DataRow.
		/// </summary>
		/// <param name="row">DataRow to be loaded.</param>
		/// <returns>True if success. Otherwise returns false.</returns>
		public bool LoadFromDataRow(DataRow row)
		{
			userId = (int)row["userId"];
			userName = row["userName"] as string;
			created = (DateTime)row["created"];
			email = row["email"] as string;
			newsLetter = (bool)row["newsLetter"];
			referralId = null;
			// A database null leaves referralId null rather than 0.
			if (row["referralId"] != DBNull.Value) { referralId = (int)row["referralId"]; }
			otherReferralSource = row["otherReferralSource"] as string;

			if (row.Table.DataSet.Relations.Contains("user_address"))
			{
				// Only the first address row is used. A user with no address row makes the [0]
				// index throw.
				address = new RecordList<Address>(row.GetChildRows("user_address"))[0];
			}
			else
			{
				throw new ApplicationException("Address data is expected when loading User.");
			}

			return true;
		}

		/// <summary>
		/// Setup user credentials table for a host. Used in StoreSetup application.
		/// </summary>
		/// <param name="host">Host where the credentials table to be setup.</param>
		/// <param name="userName">User name.</param>
		/// <param name="srcDB">Database where credentials comes from.</param>
		public static void PopulateCredentials(string host, string userName, string srcDB)
		{
			// Uses the database for the given host, not the current site's.
			Database database = DBController.CreateDatabase(host);
			database.ExecuteNonQuery(
				"StoreSetup_PopulateCredentials"
				, userName
				, srcDB
				);
		}

		/// <summary>
		/// Add a user based on the parameters.
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <param name="newsLetter">Flag that indicates whether user want to receive newsletter or not.</param>
		/// <param name="referralId">Referral id that user knows the site from.</param>
		/// <param name="otherReferralSource">Other source (besides referralId) that user knows the site from.</param>
		/// <param name="firstName">First name.</param>
		/// <param name="lastName">Last name.</param>
		/// <param name="companyName">Company name.</param>
		/// <param name="address">Address.</param>
		/// <param name="address2">Address extra content.</param>
		/// <param name="city">City</param>
		/// <param name="state">State.</param>
		/// <param name="zipcode">Zip code.</param>
		/// <param name="countryId">Country id.</param>
		/// <param name="phone">Phone number.</param>
		/// <param name="phoneExt">Phone number extra content.</param>
		/// <param name="created">Date and time (UTC) when user is created.</param>
		/// <returns>Id for the newly created user.</returns>
		public static int AddUser(
			string userName
			, bool newsLetter
			, int referralId
			, string otherReferralSource
			, string firstName
			, string lastName
			, string companyName
			, string address
			, string address2
			, string city
			, string state
			, string zipcode
			, int countryId
			, string phone
			, string phoneExt
			, DateTime created)
		{
			// Only a positive referralId is sent. Zero and negative values, including -1, are sent
			// as null.
			object referralIdObj = null;
			if (referralId > 0) { referralIdObj = referralId; }

			Database database = DBController.CreateDatabase();
			// Arguments are matched to the procedure's parameters by position, so this order must
			// follow the procedure. Empty optional strings are sent as null.
			int userId = Convert.ToInt32(database.ExecuteScalar(
				"RENBELIX_User_Add"
				, userName
				, newsLetter
				, referralIdObj
				, string.IsNullOrEmpty(otherReferralSource) ? null : otherReferralSource
				, firstName
				, lastName
				, string.IsNullOrEmpty(companyName) ? null : companyName
				, address
				, string.IsNullOrEmpty(address2) ? null : address2
				, city
				, state
				, zipcode
				, countryId
				, phone
				, string.IsNullOrEmpty(phoneExt) ? null : phoneExt
				, created
				));
			return userId;
		}

		/// <summary>
		/// Delete a user.
		/// </summary>
		/// <param name="userName">User name.</param>
		public static void Delete(string userName)
		{
			Database database = DBController.CreateDatabase();
			database.ExecuteNonQuery(
				"RENBELIX_User_Delete"
				, userName
				);
		}

		/// <summary>
		/// Gets user information specified by user name.
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <returns>User instance initialized with data form database. If the user name is invalid, returns null.</returns>
		public static User GetUser(string userName)
		{
			Database database = DBController.CreateDatabase();
			DataSet ds = database.ExecuteDataSet(
				"RENBELIX_User_GetByUserName"
				, userName
				);

			SetTableRelations(ds);

			RecordList<User> users = new RecordList<User>(ds.Tables["User"]);
			// Null when no user row matches.
			if (0 == users.Count) return null;
			else return users[0];
		}

		/// <summary>
		/// Gets user information specified by user id.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="userId">User ID.</param>
		/// <returns>User instance initialized with data form database. If the user id is invalid, returns null.</returns>
		public static User GetUser(string host, int userId)
		{
			// The host selects which database is queried.
			Database database = DBController.CreateDatabase(host);
			DataSet ds = database.ExecuteDataSet(
				"RENBELIX_User_Get"
				, userId
				);

			SetTableRelations(ds);

			RecordList<User> users = new RecordList<User>(ds.Tables["User"]);
			if (0 == users.Count) return null;
			else return users[0];
		}

		/// <summary>
		/// Gets user information specified by user id.
		/// </summary>
		/// <param name="userId">User ID.</param>
		/// <returns>User instance initialized with data form database. If the user id is invalid, returns null.</returns>
		public static User GetUser(int userId)
		{
			return GetUser(SiteNavigation.GetHost(), userId);
		}

		/// <summary>
		/// The user table is at index 0, and the address tables are named from index 1 onward.
		/// </summary>
		private static void SetTableRelations(DataSet ds)
		{
			int i = 0;
			ds.Tables[i++].TableName = "User";
			Address.SetTableRelations(ds, i);

			ds.Relations.Add("user_address", ds.Tables["User"].Columns["UserId"], ds.Tables["Address"].Columns["UserId"]);
		}

		/// <summary>
		/// Search users based on the parameters.
		/// </summary>
		/// <param name="keywords">Keywords to search in user name and email.</param>
		/// <param name="from">Convert to earliest create-time to search.</param>
		/// <param name="to">Convert to latest create-time to search.</param>
		/// <param name="rowsPerPage">If value is -1, returns all the records.</param>
		/// <param name="rowIndex">Index of the first user returned.</param>
		/// <param name="sortBy">Either field name or string with format as "FieldName" or "FieldName [ASC | DESC]"
		/// If value is null or empty, no sort appied; if no ASC and DESC specified,
		/// ASB is assumed.</param>
		/// <returns>List of Users. If none found, returns empty list.</returns>
		public static List<User> Search(string keywords, DateTime from, DateTime to, int rowsPerPage, int rowIndex, string sortBy)
		{
			Database database = DBController.CreateDatabase();
			DbCommand command = database.GetStoredProcCommand("RENBELIX_User_Search");

			// Keywords are converted to full-text search form before they are sent.
			database.AddInParameter(command, "@keywords", DbType.String, Utils.ConvertToFullTextSearchString(keywords));
			database.AddInParameter(command, "@from", DbType.DateTime, from);
			database.AddInParameter(command, "@to", DbType.DateTime, to);
			database.AddInParameter(command, "@rowsPerPage", DbType.Int32, rowsPerPage);
			database.AddInParameter(command, "@rowIndex", DbType.Int32, rowIndex);

			// With an empty sortBy, @orderBy and @asc are not added, so the procedure's defaults
			// apply.
			if (!string.IsNullOrEmpty(sortBy))
			{
				bool asc = true;
				// A " DESC" or " ASC" suffix, in any case, is taken off. For example, "email DESC"
				// sends "email" with @asc false.
				if (sortBy.EndsWith(" DESC", StringComparison.OrdinalIgnoreCase))
				{
					sortBy = sortBy.Substring(0, sortBy.Length - 5);
					asc = false;
				}
				else if (sortBy.EndsWith(" ASC", StringComparison.OrdinalIgnoreCase))
					sortBy = sortBy.Substring(0, sortBy.Length - 4);
				database.AddInParameter(command, "@orderBy", DbType.String, sortBy);
				database.AddInParameter(command, "@asc", DbType.Boolean, asc);
			}

			// Size 4 matches the byte width of Int32.
			database.AddOutParameter(command, "@totalUsers", DbType.Int32, 4);
			DataSet ds = database.ExecuteDataSet(command);

			// Read after ExecuteDataSet has consumed all results. A null output value makes the
			// cast throw.
			int totalUsers = (int)database.GetParameterValue(command, "@totalUsers");


			SetTableRelations(ds);
			RecordList<User> users = new RecordList<User>(ds.Tables["User"]);

			// Store the number of users returned in the current HttpContext
			if (null != HttpContext.Current)
				HttpContext.Current.Items[GetUserCountCacheKey(keywords, from, to)] = totalUsers;

			return users;
		}

		/// <summary>
		/// Gets the count of users mathcing the search keyword. This must be used after Users.Search() method is called.
		/// </summary>
		/// <param name="keywords">Name of the user.</param>
		/// <param name="from">Convert to earliest create-time to search.</param>
		/// <param name="to">Convert to latest create-time to search.</param>
		/// <returns>Total number of users matching the search criteria previously passed in to Users.Search method.</returns>
		public static int GetUserCount(string keywords, DateTime from, DateTime to)
		{
			int totalUsers = 0;
			// Returns 0 outside a web request, or when no Search with the same keywords and dates
			// ran earlier in this request.
			if (null != HttpContext.Current && null != HttpContext.Current.Items[GetUserCountCacheKey(keywords, from, to)])
				totalUsers = (int)HttpContext.Current.Items[GetUserCountCacheKey(keywords, from, to)];
			return totalUsers;
		}

		private static string GetUserCountCacheKey(string keywords, DateTime from, DateTime to)
		{
			// The key includes the host, so counts from different sites never mix. A null keywords
			// value formats as empty.
			return string.Format("UserCount_{0}_{1}_{2}_{3}", SiteNavigation.GetHost(), keywords, from, to);
		}

		/// <summary>
		/// Update a user's optinoal information.
		/// </summary>
		/// <param name="userName">User's name.</param>
		/// <param name="newsLetter">Flag that indicates whether user want to receive newsletter or not.</param>
		public static void UpdateUserOptional(
			string userName
			, bool newsLetter
			)
		{
			Database database = DBController.CreateDatabase();
			database.ExecuteNonQuery(
				"RENBELIX_User_Update_Optional"
				, userName
				, newsLetter
				);
		}

		/// <summary>
		/// Update a user's billing address based on its user name.
		/// </summary>
		/// <param name="userName">User's name.</param>
		/// <param name="firstName">First name.</param>
		/// <param name="lastName">Last name.</param>
		/// <param name="companyName">Company name.</param>
		/// <param name="address">Address.</param>
		/// <param name="address2">Address extra content.</param>
		/// <param name="city">City</param>
		/// <param name="state">State.</param>
		/// <param name="zipcode">Zip code.</param>
		/// <param name="countryId">Country id.</param>
		/// <param name="phone">Phone number.</param>
		/// <param name="phoneExt">Phone number extra content.</param>
		public static void UpdateUserBillingAddress(
			string userName
			, string firstName
			, string lastName
			, string companyName
			, string address
			, string address2
			, string city
			, string state
			, int countryId
			, string zipcode
			, string phone
			, string phoneExt
			)
		{
			Database database = DBController.CreateDatabase();
			// Arguments go by the procedure's position, so zipcode is sent before countryId even
			// though the method lists countryId first. Unlike AddUser, empty optional strings are
			// passed unchanged.
			database.ExecuteNonQuery(
				"RENBELIX_User_Update_BillingAddress"
				, userName
				, firstName
				, lastName
				, companyName
				, address
				, address2
				, city
				, state
				, zipcode
				, countryId
				, phone
				, phoneExt
				);
		}
	}
}
