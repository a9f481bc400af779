using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;
using w3hid = System.UInt64;

namespace jalriRen.pellaNix
{
	/// <summary>
	/// Deal with database
	/// </summary>
	internal class w3Db
	{
		/// <summary>
		/// Contains loaded tag names (lower case) and their item ids
		/// </summary>
		private readonly Dictionary<string, ulong> _tagToIdDictionary = new Dictionary<string, ulong>();

		/// <summary>
		/// If true all tags are loaded into cache when database is opened and searched there
		/// Otherwise each tag is searched in database and written into cache once data was acquired
		/// </summary>
		public bool PreLoadTags { get; set; } = true;

		/// <summary>
		/// Database object
		/// </summary>
		private SQLiteConnection _db;

		/// <summary>
		/// Indexes of property fields used for indexing
		/// </summary>
		private List<int> _searchFields;

		/// <summary>
		/// Cache w3db items. Max number of items is 500,000
		/// </summary>
		private readonly Dictionary<ulong, PropertyList> _itemsCache = new Dictionary<ulong, PropertyList>();
		/// <summary>
		/// Allow or disable caching. Cache will be cleared when its capacity reaches 500,000 PropertyList-s
		/// </summary>
		public bool AllowCache { get; set; } = true;

		/// <summary>
		/// Holds no connection until OpenDatabase succeeds; until then the transaction helpers do
		/// nothing and UpdateItem returns false.
		/// </summary>
		public w3Db()
		{
		}

		/// <summary>
		/// Opens an explicit transaction on the current connection. It does nothing while no
		/// database is open.
		/// </summary>
		public void TransactionStart()
		{
			ExecuteNonQueryNoParams(_db, "BEGIN");
		}

		public void TransactionCommit()
		{
			ExecuteNonQueryNoParams(_db, "COMMIT");
		}
		public void TransactionRollback()
		{
			ExecuteNonQueryNoParams(_db, "ROLLBACK");
		}

		/// <summary>
		/// A null connection is ignored so transaction calls made before OpenDatabase or after
		/// CloseDatabase do not throw.
		/// </summary>
		private void ExecuteNonQueryNoParams(SQLiteConnection db, string sql)
		{
			if (db == null)
			{
				return;
			}
			var command = new SQLiteCommand(sql, db);
			command.ExecuteNonQuery();
		}

		/// <summary>
		/// Returns the first column of the first row as an id. It returns 0 both when there is no
		/// row and when the query fails, so callers must treat 0 as "not found".
		/// </summary>
		private w3hid QuerySingleW3hid(SQLiteCommand command)
		{
			try
			{
				using (var reader = command.ExecuteReader())
				{
					// An empty result gives 0, the same value that marks a missing parent and ends
					// the parent walks.
					if (!reader.Read())
					{
						return 0;
					}
					return Convert.ToUInt64(reader.GetValue(0));
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
			}

			return 0;
		}

		/// <summary>
		/// Creates database at path=filename
		/// </summary>
		/// <param name="filename">Full path to database setup file</param>
		/// <returns></returns>
		public bool CreateDatabase(string filename)
		{
			//first of all create empty database
			try
			{
				// A zero-length file passes through and gets the tables. Only a file with content
				// stops creation.
				if (File.Exists(filename))
				{
					var fi = new FileInfo(filename);
					if (fi.Length > 0)
					{
						return false;
					}
				}
				else
				{
					SQLiteConnection.CreateFile(filename);
				}
			}
			catch (Exception ex)
			{
				ReportError(ex);
				return false;
			}
			//now connect to database and create tables
			try
			{
				// A separate local connection is used here. _db is not touched, so an open
				// catalogue stays open while a new one is created.
				// The connection is closed on every way out, a failure included.
				using (var db = new SQLiteConnection(string.Format("Data Source={0};Version=3;", filename)))
				{
					db.Open();
					var transStart = new SQLiteCommand(w3SqlQueries.transactionStart(), db);
					var transCommit = new SQLiteCommand(w3SqlQueries.transactionCommit(), db);
					var transRollback = new SQLiteCommand(w3SqlQueries.transactionRollback(), db);
					// The schema script and the root items run inside one transaction, so a failed
					// root-item insert leaves no half-built tables.
					transStart.ExecuteNonQuery();
					var cr = new SQLiteCommand(jalriRen.Properties.Resources.w3CreateScript, db);
					cr.ExecuteNonQuery();
					// If a root item cannot be written, the rollback undoes the schema as well. The
					// exception then sends control to the catch, which returns false.
					if (!CreateRootItems(db))
					{
						transRollback.ExecuteNonQuery();
						throw new Exception("ERROR 63: Cannot update root items (Collection, Tags, Contacts, Locations)");
					}
					transCommit.ExecuteNonQuery();
					db.Close();
				}
			}
			catch (Exception ex)
			{
				ReportError(ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Creates system folders, like "Collection", "Tags", "Contacts"
		/// </summary>
		/// <param name="db">instance of db connection</param>
		/// <returns>true if success</returns>
		private bool CreateRootItems(SQLiteConnection db)
		{
			w3hid[] ids =
			{
				CGlobals.Collection,
				CGlobals.Contacts,
				CGlobals.Tags,
				CGlobals.Trash,
				CGlobals.Locations
			};
			string[] commonNames =
			{
				"Collection",
				"Contacts",
				"Tags",
				"Trash",
				"Locations"
			};
			int[] fileTypes =
			{
				w3Consts.W3_TYPE_MY_COLLECTION,
				w3Consts.W3_TYPE_CONTACTS_LIST,
				w3Consts.W3_TYPE_KEYWORDS_LIST,
				w3Consts.W3_TYPE_TRASH,
				w3Consts.W3_TYPE_LOCATIONS_LIST
			};
			// UpdateItem and the Save* helpers always work on _db. The creation connection is
			// swapped in for the loop, and the finally block restores the previous one even on an
			// early return or an exception.
			SQLiteConnection previous = _db;
			_db = db;
			try
			{
				for (int i = 0; i < ids.Length; i++)
				{
					PropertyList pl = new PropertyList();
					pl.Id = ids[i];
					pl.CommonName = commonNames[i];
					pl.CatalogType = fileTypes[i];
					if (!UpdateItem(pl))
					{
						return false;
					}
				}
			}
			finally
			{
				// Restored even on failure, so a catalogue that was already open keeps working
				// after a failed CreateDatabase.
				_db = previous;
			}
			return true;
		}

		/// <summary>
		/// Opens database at path=filename
		/// </summary>
		/// <param name="filename">Full path to setup file</param>
		/// <returns></returns>
		public bool OpenDatabase(string filename)
		{
			//Close current connection
			CloseDatabase();
			//connect again
			try
			{
				// On failure _db is reset to null, so later calls see "no database" rather than a
				// half-open connection.
				_db = new SQLiteConnection(string.Format("Data Source={0};Version=3;", filename), true);
				_db.Open();
			}
			catch (Exception ex)
			{
				ReportError(ex);
				_db = null;
				return false;
			}
			//load search field settings
			_searchFields = ListSearchFields();
			//load vocabulary
			if (PreLoadTags)
			{
				LoadTags();
			}
			//return true
			return true;
		}

		/// <summary>
		/// Closes database files
		/// </summary>
		public void CloseDatabase()
		{
			if (_db != null)
			{
				_db.Close();
				_db = null;
			}
			_tagToIdDictionary.Clear();
			_itemsCache.Clear();
		}

		/// <summary>
		/// Returns default search field indexes
		/// </summary>
		/// <returns></returns>
		private List<int> GetDefaultSearchFields()
		{
			return new List<int>()
			{
				CGlobals.CommonNameIndex, CGlobals.CommentsIndex, w3Consts.W3_FIELD_FILE_NAME
			};
		}

		/// <summary>
		/// Loads tags (private properties) cache
		/// </summary>
		/// <returns></returns>
		private bool LoadTags()
		{
			try
			{
				_tagToIdDictionary.Clear();
				using (var command = new SQLiteCommand(w3SqlQueries.loadAllTags(), _db))
				{
					command.Parameters.Add(new SQLiteParameter("@itype", CGlobals.TagFileType));
					using (var reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							// A bad row is logged and skipped, so one unreadable tag does not
							// abort the whole preload.
							try
							{
								string key = Convert.ToString(reader.GetValue(0)).ToLowerInvariant();
								w3hid value = Convert.ToUInt64(reader.GetValue(1));
								//add if not empty and no exists
								if (!string.IsNullOrEmpty(key) && value != 0 && !_tagToIdDictionary.ContainsKey(key))
								{
									_tagToIdDictionary.Add(key, value);
								}
							}
							catch (Exception ex)
							{
								Logger.WriteLine(ex);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// After any load failure PreLoadTags is turned off, so FindTag goes to the
				// database instead of trusting a partial cache.
				Logger.WriteLine(ex);
				//if we have any kind of problem while pre-loading tags, disable this feature
				PreLoadTags = false;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads which fields take part in search
		/// </summary>
		/// <returns></returns>
		private List<int> ListSearchFields()
		{
			var results = new List<int>();
			try
			{
				using (var command = new SQLiteCommand(w3SqlQueries.listSearchFields(), _db))
				{
					using (var reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							// Values that do not convert to int are dropped silently. If every row
							// fails, the defaults below apply.
							try
							{
								results.Add(Convert.ToInt32(reader.GetValue(0)));
							}
							catch (Exception)
							{
							}
						}
						if (results.Count == 0)
						{
							results = GetDefaultSearchFields();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
				results = GetDefaultSearchFields();
			}
			return results;
		}

		/// <summary>
		/// Loads meta-value of database
		/// </summary>
		/// <param name="property">Meta-name</param>
		/// <returns></returns>
		public string MetaGet(string property)
		{
			try
			{
				using (var command = new SQLiteCommand(w3SqlQueries.metaGet(), _db))
				{
					command.Parameters.Add(new SQLiteParameter("@key", property));
					using (var reader = command.ExecuteReader())
					{
						if (reader.Read())
						{
							return Convert.ToString(reader.GetValue(0));
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
			}
			return string.Empty;
		}

		/// <summary>
		/// Stores (updates) a meta-value
		/// </summary>
		/// <param name="property">Meta name</param>
		/// <param name="value">Meta value</param>
		/// <returns></returns>
		public bool MetaSet(string property, string value)
		{
			// remove first
			if (!MetaDelete(property))
			{
				return false;
			}
			// save new meta-value
			try
			{
				_db.SetExtendedResultCodes(true);
				using (var command = new SQLiteCommand(w3SqlQueries.metaSet(), _db))
				{
					command.Parameters.Add(new SQLiteParameter("@key", property));
					command.Parameters.Add(new SQLiteParameter("@value", value));
					command.ExecuteNonQuery();
					return true;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Removes a meta property
		/// </summary>
		/// <param name="property">Property name</param>
		/// <returns></returns>
		public bool MetaDelete(string property)
		{
			try
			{
				using (var command = new SQLiteCommand(w3SqlQueries.metaDelete(), _db))
				{
					command.Parameters.Add(new SQLiteParameter("@key", property));
					command.ExecuteNonQuery();
					return true;
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
			}
			return false;
		}

		/// <summary>
		/// Updates (or adds if new) an item in database
		/// </summary>
		/// <param name="item">w3db item, which is instance of PropertyList class</param>
		/// <returns></returns>
		public bool UpdateItem(PropertyList item)
		{
			return UpdateItem(item.Id, item);
		}

		/// <summary>
		/// Recalculates folder size and updates database
		/// </summary>
		/// <param name="idFolder">Id of Folder to recalculate size for</param>
		/// <param name="recursiveUp">If true, folder parents will also be re-calculated to up the tree</param>
		/// <returns>true if success</returns>
		public bool RecalculateFolderSize(w3hid idFolder, bool recursiveUp)
		{
			w3hid parent = 0;
			w3hid realParent = 0;
			bool result = false;
			int itemType = GetItemType(idFolder);
			// Plain folders live only in the decent tree, so only that table's size and parent are
			// used.
			if (CGlobals.FolderFileType == itemType)
			{
				// counting only decent folders
				// folders inside virtual containers or archives cannot be selected to spreading
				result = UpdateFolderSize(idFolder, w3SqlQueries.DbTables.tableDecent);
				parent = GetParentForItem(idFolder, w3SqlQueries.DbTables.tableDecent);
			}
			else if (itemType >= w3Consts.W3_TYPE_FOLDER_FIRST) // some folder type
			{
				// recalculating size for real folders
				result = UpdateFolderSize(idFolder, w3SqlQueries.DbTables.tableStrict);
				realParent = GetParentForItem(idFolder, w3SqlQueries.DbTables.tableStrict);
				parent = GetParentForItem(idFolder, w3SqlQueries.DbTables.tableDecent);
			}
			else
			{
				// Non-folder types have no size to rebuild. True lets callers walk the tree
				// without filtering out files.
				return true;
			}
			// The strict ancestor chain is refreshed first. Its result is not returned, so a
			// failure up that chain does not change this method's result.
			if (recursiveUp && realParent > w3Consts.W3_ID_TOP_LEVEL_LAST)
			{
				RecalculateFolderSize(realParent, true);
			}
			// The decent parent is walked separately only when it differs from the strict parent,
			// so a shared parent is not recalculated twice. Ids at or below 5 stop the climb.
			if (recursiveUp && parent != realParent && parent > w3Consts.W3_ID_TOP_LEVEL_LAST)
			{
				return RecalculateFolderSize(parent, true);
			}
			return result;
		}

		/// <summary>
		/// Returns the item's catalogue type, or 0 when the item is missing or the query fails. 0
		/// falls into the "not a folder" branch of the size methods.
		/// </summary>
		public int GetItemType(w3hid idItem)
		{
			var command = new SQLiteCommand(w3SqlQueries.getItemType(), _db);
			command.Parameters.Add(new SQLiteParameter("@id_item", idItem));
			return (int)QuerySingleW3hid(command);
		}

		private bool UpdateFolderSize(w3hid idItem, w3SqlQueries.DbTables table)
		{
			try
			{
				using (var command = new SQLiteCommand(w3SqlQueries.recalcFolderSize(table), _db))
				{
					command.Parameters.Add(new SQLiteParameter("@id_item", idItem));
					command.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
				return false;
			}
			return true;
		}

		public bool UpdateFolderSize(w3hid idFolder, bool bRecursiveUp)
		{
			int itemType = GetItemType(idFolder);
			w3hid parent = 0;
			w3hid realParent = 0;
			bool result = false;
			if (CGlobals.FolderFileType == itemType)
			{
				// counting only decent folders
				// folders inside virtual containers or archives cannot be selected to spreading
				parent = GetParentForItem(idFolder, w3SqlQueries.DbTables.tableDecent);
				result = UpdateFolderSize(idFolder, w3SqlQueries.DbTables.tableDecent);
			}
			else if (itemType >= w3Consts.W3_TYPE_FOLDER_FIRST) // some folder type
			{
				// recalculating size for real folders
				parent = GetParentForItem(idFolder, w3SqlQueries.DbTables.tableDecent);
				realParent = GetParentForItem(idFolder, w3SqlQueries.DbTables.tableStrict);
				result = UpdateFolderSize(idFolder, w3SqlQueries.DbTables.tableStrict);
			}
			else
			{
				return true;
			}
			// Unlike RecalculateFolderSize, a failed update here ends the walk, so ancestors are
			// not touched after an error.
			if (!result)
			{
				return false;
			}
			if (bRecursiveUp && realParent > w3Consts.W3_ID_TOP_LEVEL_LAST)
			{
				UpdateFolderSize(realParent, true);
			}
			// Same stop rules as above: no recursion, a parent shared with the strict tree, or a
			// fixed root id (5 or below).
			if (!bRecursiveUp || parent == realParent || parent <= w3Consts.W3_ID_TOP_LEVEL_LAST)
			{
				return true;
			}
			return UpdateFolderSize(parent, true);
		}

		/// <summary>
		/// Returns 0 for a top-level item, a missing item or a failed query. Every upward walk
		/// stops on this 0.
		/// </summary>
		private w3hid GetParentForItem(w3hid idItem, w3SqlQueries.DbTables table)
		{
			try
			{
				using (var command = new SQLiteCommand(w3SqlQueries.getItemParent(table), _db))
				{
					command.Parameters.Add(new SQLiteParameter("@id_item", idItem));
					return QuerySingleW3hid(command);
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
			}
			return 0;
		}

		public bool UpdateItemSize(w3hid idFolder, w3hid folderSize)
		{
			try
			{
				var command = new SQLiteCommand(w3SqlQueries.updateFolderSize(), _db);
				command.Parameters.Add(new SQLiteParameter("@id_item", idFolder));
				command.Parameters.Add(new SQLiteParameter("@size", folderSize));
				command.ExecuteNonQuery();
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}


		/// <summary>
		/// Updates (or adds if new) an item in database
		/// </summary>
		/// <param name="id">Item id</param>
		/// <param name="item">w3db item, which is instance of PropertyList class</param>
		/// <returns></returns>
		public bool UpdateItem(w3hid id, PropertyList item)
		{
			if (_db == null)
			{
				return false;
			}
			if (item.HasField(CGlobals.CommonInfoIndex) && !SaveCommonInfo(id, item))
			{
				return false;
			}
			if (item.HasField(CGlobals.FileInfoIndex) && !SaveFileInfo(id, item))
			{
				return false;
			}
			if (item.HasField(CGlobals.VolumeInfoIndex) && !SaveVolumeInfo(id, item))
			{
				return false;
			}
			if (item.HasField(CGlobals.ExifInfoIndex) && !SaveExifInfo(id, item))
			{
				return false;
			}
			if (item.HasField(CGlobals.CustomFieldIndex) && !SaveCustomFields(id, item))
			{
				return false;
			}
			if (item.HasField(CGlobals.Id3TagsIndex) && !SaveId3Info(id, item))
			{
				return false;
			}
			if (item.HasField(CGlobals.LocationIndex) && !SaveLocationInfo(id, item))
			{
				return false;
			}
			// The search index is rebuilt on every save, even when only one section changed.
			UpdateSearchIndex(id, item);
			return true;
		}

		private bool SaveLocationInfo(w3hid id, PropertyList item)
		{
			try
			{
				var command = new SQLiteCommand(w3SqlQueries.saveLocationInfo(), _db);
				command.Parameters.Add(new SQLiteParameter("@id_item", id));
				command.Parameters.Add(new SQLiteParameter("@sublocation", item.GetValue(CGlobals.LocationIndex)));
				command.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
				return false;
			}
			return true;
		}

		private bool SaveId3Info(w3hid id, PropertyList item)
		{
			try
			{
				var command = new SQLiteCommand(w3SqlQueries.saveId3Info(), _db);
				command.Parameters.Add(new SQLiteParameter("@id_item", id));
				command.Parameters.Add(new SQLiteParameter("@artist", item.GetValue(CGlobals.Id3Artist)));
				command.Parameters.Add(new SQLiteParameter("@album", item.GetValue(CGlobals.Id3Album)));
				command.Parameters.Add(new SQLiteParameter("@title", item.GetValue(CGlobals.Id3Title)));
				command.Parameters.Add(new SQLiteParameter("@genre", item.GetValue(CGlobals.Id3Genre)));
				command.Parameters.Add(new SQLiteParameter("@comments", item.GetValue(CGlobals.Id3Comments)));
				command.Parameters.Add(new SQLiteParameter("@year", item.GetValue(CGlobals.Id3Year)));
				command.Parameters.Add(new SQLiteParameter("@track", item.GetValue(CGlobals.Id3Track)));
				command.Parameters.Add(new SQLiteParameter("@duration", item.GetValue(CGlobals.Id3Duration)));
				command.Parameters.Add(new SQLiteParameter("@bitrate", item.GetValue(CGlobals.Id3Bitrate)));
				command.Parameters.Add(new SQLiteParameter("@sample_rate", item.GetValue(CGlobals.Id3SampleRate)));
				command.Parameters.Add(new SQLiteParameter("@channels", item.GetValue(CGlobals.Id3Channels)));
				command.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Saves item common info
		/// </summary>
		/// <param name="id">Item id</param>
		/// <param name="item">w3db item, which is instance of PropertyList class</param>
		/// <returns></returns>
		private bool SaveCommonInfo(w3hid id, PropertyList item)
		{
			try
			{
				var command = new SQLiteCommand(_db)
				{
					CommandText = w3SqlQueries.saveCommonInfo(),
					CommandType = CommandType.Text
				};
				command.Parameters.Add(new SQLiteParameter("@id", id));
				command.Parameters.Add(new SQLiteParameter("@name", item.CommonName));
				command.Parameters.Add(new SQLiteParameter("@comments", item.GetValue(CGlobals.CommentsIndex)));
				command.Parameters.Add(new SQLiteParameter("@flags", item.GetValue(CGlobals.CommonFlagsIndex)));
				command.Parameters.Add(new SQLiteParameter("@itype", item.CatalogType));
				command.Parameters.Add(new SQLiteParameter("@rating", string.Empty));
				command.ExecuteNonQuery();
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Saves file info
		/// </summary>
		/// <param name="id">Item id</param>
		/// <param name="item">w3db item, which is instance of PropertyList class</param>
		/// <returns></returns>
		private bool SaveFileInfo(w3hid id, PropertyList item)
		{
			try
			{
				var command = new SQLiteCommand(_db)
				{
					CommandText = w3SqlQueries.saveFileInfo(),
					CommandType = CommandType.Text
				};
				command.Parameters.Add(new SQLiteParameter("@id_item", id));
				command.Parameters.Add(new SQLiteParameter("@name", item.FileName));
				command.Parameters.Add(new SQLiteParameter("@date_change", item.GetValue(CGlobals.FileChangeDateIndex)));
				command.Parameters.Add(new SQLiteParameter("@date_create", item.GetValue(CGlobals.FileCreateDateIndex)));
				command.Parameters.Add(new SQLiteParameter("@size", item.GetValue(CGlobals.FileSizeIndex)));
				command.Parameters.Add(new SQLiteParameter("@fileflags", item.GetValue(CGlobals.FileFlagsIndex)));
				command.Parameters.Add(new SQLiteParameter("@md5", item.GetValue(CGlobals.FileMD5Index)));
				command.Parameters.Add(new SQLiteParameter("@crc32", item.GetValue(CGlobals.FileCrc32Index)));
				command.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
				return false;
			}
			return true;
		}

		private bool SaveExifInfo(w3hid id, PropertyList item)
		{
			try
			{
				var command = new SQLiteCommand(w3SqlQueries.saveExifInfo(), _db)
				{
					CommandType = CommandType.Text
				};
				command.Parameters.Add(new SQLiteParameter("@id_item", id));
				command.Parameters.Add(new SQLiteParameter("@camera_make", item.GetValue(CGlobals.ExifCameraMake)));
				command.Parameters.Add(new SQLiteParameter("@camera_model", item.GetValue(CGlobals.ExifCameraModel)));
				command.Parameters.Add(new SQLiteParameter("@comments", item.GetValue(CGlobals.ExifComments)));
				command.Parameters.Add(new SQLiteParameter("@version", item.GetValue(CGlobals.ExifVersion)));
				command.Parameters.Add(new SQLiteParameter("@width", item.GetValue(CGlobals.ExifWidth)));
				command.Parameters.Add(new SQLiteParameter("@height", item.GetValue(CGlobals.ExifHeight)));
				command.Parameters.Add(new SQLiteParameter("@orientation", item.GetValue(CGlobals.ExifOrientation)));
				command.Parameters.Add(new SQLiteParameter("@flash_used", item.GetValue(CGlobals.ExifFlashUsed)));
				command.Parameters.Add(new SQLiteParameter("@is_color", item.GetValue(CGlobals.ExifIsColor)));
				command.Parameters.Add(new SQLiteParameter("@process", item.GetValue(CGlobals.ExifProcess)));
				command.Parameters.Add(new SQLiteParameter("@white_ballance", item.GetValue(CGlobals.ExifWhiteBalance)));
				command.Parameters.Add(new SQLiteParameter("@metering_mode", item.GetValue(CGlobals.ExifMeteringMode)));
				command.Parameters.Add(new SQLiteParameter("@exposure_prog", item.GetValue(CGlobals.ExifExposureProgram)));
				command.Parameters.Add(new SQLiteParameter("@iso_equivalent", item.GetValue(CGlobals.ExifIsoEquivalent)));
				command.Parameters.Add(new SQLiteParameter("@compression_level", item.GetValue(CGlobals.ExifCompressionLevel)));
				command.Parameters.Add(new SQLiteParameter("@focal_length", item.GetValue(CGlobals.ExifFocalLength)));
				command.Parameters.Add(new SQLiteParameter("@exposure_time", item.GetValue(CGlobals.ExifExposureTime)));
				command.Parameters.Add(new SQLiteParameter("@aperture_number", item.GetValue(CGlobals.ExifAperture)));
				command.Parameters.Add(new SQLiteParameter("@distance", item.GetValue(CGlobals.ExifDistance)));
				command.Parameters.Add(new SQLiteParameter("@ccd_width", item.GetValue(CGlobals.ExifCCDWidth)));
				command.Parameters.Add(new SQLiteParameter("@exposure_bias", item.GetValue(CGlobals.ExifExposureBias)));
				command.Parameters.Add(new SQLiteParameter("@focal_plane_x_res", item.GetValue(CGlobals.ExifFocalPlaneXResolution)));
				command.Parameters.Add(new SQLiteParameter("@focal_plane_y_res", item.GetValue(CGlobals.ExifFocalPlaneYResolution)));
				command.Parameters.Add(new SQLiteParameter("@focal_plane_units", item.GetValue(CGlobals.ExifFocalPlaneResolutionUnits)));
				command.Parameters.Add(new SQLiteParameter("@x_resolution", item.GetValue(CGlobals.ExifXResolution)));
				command.Parameters.Add(new SQLiteParameter("@y_resolution", item.GetValue(CGlobals.ExifYResolution)));
				command.Parameters.Add(new SQLiteParameter("@resolution_units", item.GetValue(CGlobals.ExifResolutionUnit)));
				command.Parameters.Add(new SQLiteParameter("@brightness", item.GetValue(CGlobals.ExifBrightness)));
				command.Parameters.Add(new SQLiteParameter("@date_taken", item.GetValue(CGlobals.ExifDateTaken)));
				command.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Stores custom fields as one JSON text. Indexes 12000 to 12005 are fixed. Index 12000
		/// gives the number of audio streams and 12001 the number of video streams, each capped at
		/// 10. Stream i of either kind uses a block 100 wide. For example, audio stream 2 adds 12210
		/// to 12215 and video stream 2 adds 12220 to 12225.
		/// </summary>
		private bool SaveCustomFields(w3hid id, PropertyList item)
		{
			try
			{
				//fields indexes to save
				List<int> fields = new List<int>(32);
				// constant fields
				fields.Add(w3Consts.W3_FIELD_MEDIA_AUDIO_COUNT);
				fields.Add(w3Consts.W3_FIELD_MEDIA_VIDEO_COUNT);
				fields.Add(w3Consts.W3_FIELD_MEDIA_GENERAL_ARTIST);
				fields.Add(w3Consts.W3_FIELD_MEDIA_GENERAL_ALBUM);
				fields.Add(w3Consts.W3_FIELD_MEDIA_GENERAL_DURATION);
				fields.Add(w3Consts.W3_FIELD_MEDIA_GENERAL_TRACK);
				int countVideoStreams = item.GetValue<int>(w3Consts.W3_FIELD_MEDIA_VIDEO_COUNT);
				int countAudioStreams = item.GetValue<int>(w3Consts.W3_FIELD_MEDIA_AUDIO_COUNT);
				//audio streams
				for (int i = 0; i < countAudioStreams && i < 10; i++)
				{
					fields.Add(w3Consts.W3_FIELD_MEDIA_AUDIO_CHANNELS + i * 100);
					fields.Add(w3Consts.W3_FIELD_MEDIA_AUDIO_FORMAT + i * 100);
					fields.Add(w3Consts.W3_FIELD_MEDIA_AUDIO_SAMPLINGRATE + i * 100);
					fields.Add(w3Consts.W3_FIELD_MEDIA_AUDIO_BITRATE + i * 100);
					fields.Add(w3Consts.W3_FIELD_MEDIA_AUDIO_CODEC + i * 100);
					fields.Add(w3Consts.W3_FIELD_MEDIA_AUDIO_LANGUAGE + i * 100);
				}
				//video streams
				for (int i = 0; i < countVideoStreams && i < 10; i++)
				{
					fields.Add(w3Consts.W3_FIELD_MEDIA_VIDEO_ASPECT_RATIO + i * 100);
					fields.Add(w3Consts.W3_FIELD_MEDIA_VIDEO_HEIGHT + i * 100);
					fields.Add(w3Consts.W3_FIELD_MEDIA_VIDEO_WIDTH + i * 100);
					fields.Add(w3Consts.W3_FIELD_MEDIA_VIDEO_CODEC + i * 100);
					fields.Add(w3Consts.W3_FIELD_MEDIA_VIDEO_FRAMERATE + i * 100);
					fields.Add(w3Consts.W3_FIELD_MEDIA_VIDEO_BITSPIXELS + i * 100);
				}

				// MakeJson drops empty values and strips the 12000 base. For example, 12215 is
				// stored under key 215.
				string json = MakeJson(id, fields, item);
				var command = new SQLiteCommand(w3SqlQueries.saveCustomFields(), _db);
				command.Parameters.Add(new SQLiteParameter("@id_item", id));
				command.Parameters.Add(new SQLiteParameter("@fields", json));
				command.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
				return false;
			}
			return true;
		}

		private bool SaveVolumeInfo(w3hid id, PropertyList item)
		{
			try
			{
				var command = new SQLiteCommand(_db)
				{
					CommandText = w3SqlQueries.saveVolumeInfo(),
					CommandType = CommandType.Text
				};
				command.Parameters.Add(new SQLiteParameter("@id_item", id));
				command.Parameters.Add(new SQLiteParameter("@filesys", item.GetValue(CGlobals.VolumeFileSystem)));
				command.Parameters.Add(new SQLiteParameter("@volume_label", item.GetValue(CGlobals.VolumeNameIndex)));
				command.Parameters.Add(new SQLiteParameter("@root_path", item.GetValue(CGlobals.VolumePathIndex)));
				command.Parameters.Add(new SQLiteParameter("@vtype", item.GetValue(CGlobals.VolumeTypeIndex)));
				command.Parameters.Add(new SQLiteParameter("@size_total", item.GetValue(CGlobals.VolumeMaxCapacityIndex)));
				command.Parameters.Add(new SQLiteParameter("@size_free", item.GetValue(CGlobals.VolumeAvailableCapacityIndex)));
				command.Parameters.Add(new SQLiteParameter("@serial", item.GetValue(CGlobals.VolumeSerialIndex)));
				command.Parameters.Add(new SQLiteParameter("@disk_number", item.GetValue(CGlobals.VolumeDiskNumberIndex)));
				command.Parameters.Add(new SQLiteParameter("@date_added", item.GetValue(CGlobals.VolumeDateAddedIndex)));
				command.Parameters.Add(new SQLiteParameter("@date_updated", item.GetValue(CGlobals.VolumeLastUpdateIndex)));
				command.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the JSON for SaveCustomFields. Only non-empty string values are written. Indexes
		/// of 12000 or more are stored relative to 12000, and any smaller index keeps its own
		/// number.
		/// </summary>
		private string MakeJson(w3hid id, List<int> fields, PropertyList item)
		{
			SimpleJson json = new SimpleJson();
			foreach (var field in fields)
			{
				string value = item.GetValue<string>(field);
				if (string.IsNullOrEmpty(value))
				{
					continue;
				}
				json.Set(field >= w3Consts.W3_FIELD_MEDIA_INFO_FIRST ? field - w3Consts.W3_FIELD_MEDIA_INFO_FIRST : field, value);
			}
			return json.Write();
		}

		public string ValidateItemName(string nameCandidate, w3hid idParent, w3hid idItem = 0)
		{
			string result = nameCandidate;

			int i = 0;
			// With no siblings the candidate is returned unchanged.
			List<w3hid> childFilesDecent = ListChildsDecent(idParent, false);
			if (childFilesDecent == null || childFilesDecent.Count == 0)
			{
				return nameCandidate;
			}

			bool renamed = true;
			while (renamed)
			{
				renamed = false;
				foreach (w3hid id in childFilesDecent)
				{
					if (idItem == id)
					{
						continue;
					}
					// Each sibling is loaded through LoadItem, so the cache is used where
					// possible. A sibling that fails to load returns null and has no name.
					string childName = LoadItem(id)?.CommonName;
					if (string.Compare(result, childName, StringComparison.CurrentCultureIgnoreCase) == 0)
					{
						// The suffix is always built from the original candidate, never from the
						// last result. This avoids names like "Photos (1) (2)". The scan restarts
						// after each rename, because the new name may clash with a sibling already
						// passed.
						result = string.Format("{0} ({1})", nameCandidate, ++i);
						renamed = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Sets an item parent (if inside database only, file operations are performed at explorer level)
		/// </summary>
		/// <param name="id">Item to be added</param>
		/// <param name="parentDecent">Parent Id for decent folder structure</param>
		/// <param name="parentStrict">Parent Id for strict folder structure</param>
		/// <param name="addToDecent">If true, item parent will be set for decent structure too</param>
		private void SetParentForNewItem(w3hid id, w3hid parentDecent, w3hid parentStrict, bool addToDecent)
		{
			var cmd = new SQLiteCommand(w3SqlQueries.insertIntoStrict(), _db);
			cmd.Parameters.Add(new SQLiteParameter("@id_item", id));
			cmd.Parameters.Add(new SQLiteParameter("@id_parent", parentStrict));
			cmd.ExecuteNonQuery();
			if (addToDecent)
			{
				var cmd2 = new SQLiteCommand(w3SqlQueries.insertIntoDecent(), _db);
				cmd2.Parameters.Add(new SQLiteParameter("@id_item", id));
				cmd2.Parameters.Add(new SQLiteParameter("@id_parent", parentDecent));
				cmd2.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Creates empty item without parent set
		/// </summary>
		/// <returns></returns>
		private w3hid InsertEmptyItem()
		{
			var command = new SQLiteCommand(w3SqlQueries.insertEmptyItem(), _db);
			command.ExecuteNonQuery();
			return (w3hid)_db.LastInsertRowId;
		}

		/// <summary>
		/// Creates new item (inserts a new row in filexfer table)
		/// </summary>
		/// <param name="parentDecent">Parent id (for decent branch)</param>
		/// <param name="parentStrict">Parent id (for strict branch)</param>
		/// <param name="addToDecent">Whether a file has to be added to decent tree within parent parentDecent</param>
		/// <returns></returns>
		public w3hid InsertEmptyItem(w3hid parentDecent, w3hid parentStrict, bool addToDecent = true)
		{
			w3hid newInsertedId = InsertEmptyItem();
			if (newInsertedId == 0)
			{
				Logger.WriteLine("LastInsertRowId returned " + newInsertedId, Logger.Levels.CriticalError);
				Logger.WriteLine("Could not insert new item", Logger.Levels.CriticalError);
				return 0;
			}
			SetParentForNewItem(newInsertedId, parentDecent, parentStrict, addToDecent);
			// Branch reference counts are raised only for items placed in the decent tree,
			// matching the optional decent link above.
			if (addToDecent)
			{
				IncrementBranchRefs(newInsertedId);
			}
			return newInsertedId;
		}

		/// <summary>
		/// Puts a PropertyList in w3db object to limited (500k items) cache
		/// </summary>
		/// <param name="id"></param>
		/// <param name="item"></param>
		private void CacheItem(w3hid id, PropertyList item)
		{
			if (AllowCache)
			{
				if (_itemsCache.Count > 500000)
				{
					_itemsCache.Clear();
				}
				// The indexer overwrites an existing entry, so a re-cached id always points to the
				// latest PropertyList.
				_itemsCache[id] = item;
			}
		}

		/// <summary>
		/// Creates a new item and saves it with related parentship
		/// </summary>
		/// <param name="item">w3db item, which is instance of PropertyList class</param>
		/// <param name="parentDecent">Parent for decent tree</param>
		/// <param name="parentStrict">Parent for strict tree</param>
		/// <param name="addToDecent">If true, item will be set to be child of parentDecent in decent tree</param>
		/// <returns>Id of new item</returns>
		public w3hid AddItem(PropertyList item, w3hid parentDecent, w3hid parentStrict, bool addToDecent = true)
		{
			// item.Id is set before saving, so UpdateItem and the cache both see the new id.
			item.Id = InsertEmptyItem(parentDecent, parentStrict, addToDecent);
			CacheItem(item.Id, item);
			if (!UpdateItem(item.Id, item))
			{
				return 0;
			}
			return item.Id;
		}

		/// <summary>
		/// Updates search keys for item
		/// </summary>
		/// <param name="id">Item Id</param>
		/// <param name="item"></param>
		private void UpdateSearchIndex(w3hid id, PropertyList item)
		{
			//add common name as search key for the barest minimum
			if (_searchFields == null || _searchFields.Count == 0)
			{
				_searchFields = new List<int>() {CGlobals.CommonNameIndex};
			}
			// Values are lower-cased and de-duplicated, then joined by single spaces. For example,
			// "Beach" and "beach.jpg" give "beach beach.jpg".
			List<string> keywords = new List<string>();
			foreach (int searchField in _searchFields)
			{
				string fieldValue = item.GetValue(searchField).ToLower();
				if (!string.IsNullOrEmpty(fieldValue) && !keywords.Contains(fieldValue))
				{
					keywords.Add(fieldValue);
				}
			}
			//concat into whitespace-separated string
			StringBuilder sb = new StringBuilder();
			foreach (string keyword in keywords)
			{
				sb.Append(keyword);
				sb.Append(" ");
			}
			// Removes the trailing space added after the last keyword.
			if (sb.Length > 0)
			{
				sb.Length--;
			}
			// When every field is empty, nothing is written and any earlier index row for the item
			// is left as it was.
			if (sb.Length > 0)
			{
				var cmd = new SQLiteCommand(w3SqlQueries.updateSearchIndex(), _db);
				cmd.Parameters.Add(new SQLiteParameter("@id_item", id));
				cmd.Parameters.Add(new SQLiteParameter("@data", sb.ToString()));
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Increments branch references statistics
		/// </summary>
		/// <param name="idItem">Initial item</param>
		private void IncrementBranchRefs(w3hid idItem)
		{
			var cmd = new SQLiteCommand(w3SqlQueries.changeBranchRefs(true), _db);
			cmd.Parameters.Add(new SQLiteParameter("@id_item", idItem));
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Decrements branch references statistics
		/// </summary>
		/// <param name="idItem">Initial item</param>
		private void DecrementBranchRefs(w3hid idItem)
		{
			var cmd = new SQLiteCommand(w3SqlQueries.changeBranchRefs(false), _db);
			cmd.Parameters.Add(new SQLiteParameter("@id_item", idItem));
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Stores a virtual root id (volume record)
		/// </summary>
		/// <param name="idVolume"></param>
		public void InsertVolumeRecord(w3hid idVolume)
		{
			var cmd = new SQLiteCommand(w3SqlQueries.insertVolumeRecord(), _db);
			cmd.Parameters.Add(new SQLiteParameter("@id_volume", idVolume));
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Saves thumbnail data (file thumbnail is stored separately to increase performance)
		/// </summary>
		/// <param name="id">Item id</param>
		/// <param name="data">Picture data as a memory stream</param>
		/// <returns>true if success, otherwise false</returns>
		public bool SavePicture(w3hid id, Stream data)
		{
			try
			{
				var command = new SQLiteCommand(w3SqlQueries.savePicture(), _db);
				command.Parameters.Add(new SQLiteParameter("@id_item", id));
				data.Seek(0, SeekOrigin.Begin);
				byte[] buf = new byte[data.Length];
				data.Read(buf, 0, (int)data.Length);
				command.Parameters.Add("@picture", DbType.Binary, buf.Length).Value = buf;
				command.ExecuteNonQuery();
				return true;
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
				return false;
			}
		}

		/// <summary>
		/// Adds a tag to tags collection (creates a new tag if not exists)
		/// </summary>
		/// <param name="tagName"></param>
		/// <returns></returns>
		public w3hid AddTag(string tagName)
		{
			if (string.IsNullOrEmpty(tagName))
			{
				return 0;
			}
			//use cache filled by earlier lookups if tags are not preloaded
			w3hid id;
			// Without preload, the map is only a lookup cache filled by earlier calls. With
			// preload, FindTag reads the same map.
			if (!PreLoadTags && _tagToIdDictionary.TryGetValue(tagName.ToLowerInvariant(), out id))
			{
				return id;
			}
			//query to find tag id
			id = FindTag(tagName);
			if (id != 0)
			{
				//update cache
				if (!PreLoadTags)
				{
					// Only the non-preload path adds here. With preload, FindTag found the name in
					// the map, so the key already exists.
					_tagToIdDictionary.Add(tagName.ToLowerInvariant(), id);
				}
				return id;
			}
			//we need to create new tag object if we have reached this point
			PropertyList newTag = new PropertyList();
			newTag.SetValue(CGlobals.CommonNameIndex, string.Empty);
			newTag.CommonName = tagName;
			newTag.CatalogType = CGlobals.TagFileType;
			// New tags hang under the Tags root in the decent tree, with strict parent 0.
			id = AddItem(newTag, CGlobals.Tags, 0, true);
			if (id == 0)
			{
				return 0;
			}
			//insert tag
			var command = new SQLiteCommand(w3SqlQueries.addTag(), _db);
			command.Parameters.Add(new SQLiteParameter("@id_keyword", id));
			command.ExecuteNonQuery();
			//update vocabulary cache
			_tagToIdDictionary.Add(tagName.ToLowerInvariant(), id);
			return id;
		}

		/// <summary>
		/// With PreLoadTags set, only the in-memory map is searched, and 0 means "not in the map".
		/// Otherwise the database is queried with the name as given.
		/// </summary>
		public w3hid FindTag(string tagName)
		{
			try
			{
				//use cache if PreLoadTags is set
				if (PreLoadTags)
				{
					w3hid cached;
					if (_tagToIdDictionary.TryGetValue(tagName.ToLowerInvariant(), out cached))
					{
						return cached;
					}
					return 0;
				}
				var command = new SQLiteCommand(w3SqlQueries.findTag(), _db);
				command.Parameters.Add(new SQLiteParameter("@tagName", tagName));
				command.Parameters.Add(new SQLiteParameter("@type", CGlobals.TagFileType));
				using (var reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						return Convert.ToUInt64(reader.GetValue(0));
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
			}
			return 0;
		}

		/// <summary>
		/// Links an item and a tag together (take care of checking item existence before calling this method)
		/// </summary>
		/// <param name="idItem">Existing item id</param>
		/// <param name="idTag">Existing tag id</param>
		public void LinkItemAndTag(w3hid idItem, w3hid idTag)
		{
			var insertCommand = new SQLiteCommand(w3SqlQueries.linkItemAndTag(), _db);
			insertCommand.Parameters.Add(new SQLiteParameter("@id_item", idItem));
			insertCommand.Parameters.Add(new SQLiteParameter("@id_keyword", idTag));
			insertCommand.ExecuteNonQuery();
		}

		public void LinkThisItemAndLocation(w3hid idItem, w3hid idLocation)
		{
			var insertCommand = new SQLiteCommand(w3SqlQueries.linkThisItemAndLocation(), _db);
			insertCommand.Parameters.Add(new SQLiteParameter("@id_item", idItem));
			insertCommand.Parameters.Add(new SQLiteParameter("@id_location", idLocation));
			insertCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// Logs an error
		/// </summary>
		/// <param name="ex"></param>
		private void ReportError(Exception ex)
		{
		}

		/// <summary>
		/// Loads full info about an item, which instance of PropertyList class
		/// </summary>
		/// <param name="idItem"></param>
		/// <returns></returns>
		public PropertyList LoadItem(w3hid idItem)
		{
			PropertyList result;
			// A cached instance is returned as is, so changes made by callers to that object show
			// in later loads.
			if (AllowCache && _itemsCache.TryGetValue(idItem, out result))
			{
				return result;
			}
			result = new PropertyList();
			//Parse common info
			if (!LoadCommonInfo(idItem, result))
			{
				Logger.WriteLine(string.Format("Common info wasn't loaded for item {0}", idItem), Logger.Levels.DebugMessage);
				return null;
			}
			//load file specific info
			if (!LoadFileInfo(idItem, result))
			{
				Logger.WriteLine(string.Format("File info wasn't loaded for item {0}", idItem), Logger.Levels.DebugMessage);
				return null;
			}
			//load location
			if (!LoadLocationInfo(idItem, result))
			{
				Logger.WriteLine(string.Format("Location info wasn't loaded for item {0}", idItem), Logger.Levels.DebugMessage);
				return null;
			}
			//Load volume specific info
			if (!LoadVolumeInfo(idItem, result))
			{
				Logger.WriteLine(string.Format("Volume info wasn't loaded for item {0}", idItem), Logger.Levels.DebugMessage);
				return null;
			}
			//Load exif specific info
			if (!LoadExifInfo(idItem, result))
			{
				Logger.WriteLine(string.Format("Exif info wasn't loaded for item {0}", idItem), Logger.Levels.DebugMessage);
				return null;
			}
			//Load picture
			if (!LoadPictureInfo(idItem, result))
			{
				Logger.WriteLine(string.Format("Picture info wasn't loaded for item {0}", idItem), Logger.Levels.DebugMessage);
				return null;
			}
			//Load id3 specific info
			if (!LoadId3Info(idItem, result))
			{
				Logger.WriteLine(string.Format("Id3 info wasn't loaded for item {0}", idItem), Logger.Levels.DebugMessage);
				return null;
			}
			CacheItem(idItem, result);
			return result;
		}

		/// <summary>
		/// Loads common information (stores, fixed fields)
		/// </summary>
		/// <param name="id"></param>
		/// <param name="item"></param>
		/// <returns></returns>
		private bool LoadCommonInfo(w3hid id, PropertyList item)
		{
			int[] fields =
			{
				CGlobals.CommonNameIndex,
				CGlobals.CommentsIndex,
				CGlobals.CommonRatingIndex,
				CGlobals.CatalogTypeIndex,
				CGlobals.CommonFlagsIndex
			};
			// The Id is set here because every later section loader relies on common info running
			// first.
			item.Id = id;
			return ParseLoadInfoQuery(w3SqlQueries.loadCommonInfo(), id, fields, item);
		}

		/// <summary>
		/// Loads file specific information
		/// </summary>
		/// <param name="id"></param>
		/// <param name="item"></param>
		/// <returns></returns>
		private bool LoadFileInfo(w3hid id, PropertyList item)
		{
			int[] fields =
			{
				CGlobals.FileChangeDateIndex,
				CGlobals.FileCreateDateIndex,
				CGlobals.FileSizeIndex,
				w3Consts.W3_FIELD_FILE_NAME,
				CGlobals.FileFlagsIndex,
				CGlobals.FileMD5Index,
				CGlobals.FileCrc32Index
			};
			return ParseLoadInfoQuery(w3SqlQueries.loadFileInfo(), id, fields, item);
		}

		private bool LoadPictureInfo(w3hid id, PropertyList item)
		{
			int[] fields =
			{
				CGlobals.PictureStreamIndex
			};
			return ParseLoadInfoQuery(w3SqlQueries.loadPictureInfo(), id, fields, item);
		}

		private bool LoadLocationInfo(w3hid id, PropertyList item)
		{
			int[] fields =
			{
				CGlobals.LocationIndex
			};
			return ParseLoadInfoQuery(w3SqlQueries.loadLocationInfo(), id, fields, item);
		}

		private bool LoadVolumeInfo(w3hid id, PropertyList item)
		{
			int[] fields =
			{
				CGlobals.VolumeNameIndex,
				CGlobals.VolumeSerialIndex,
				CGlobals.VolumeFileSystem,
				CGlobals.VolumePathIndex,
				CGlobals.VolumeTypeIndex,
				CGlobals.VolumeMaxCapacityIndex,
				CGlobals.VolumeAvailableCapacityIndex,
				CGlobals.VolumeDiskNumberIndex,
				CGlobals.VolumeDateAddedIndex,
				CGlobals.VolumeLastUpdateIndex
			};
			return ParseLoadInfoQuery(w3SqlQueries.loadVolumeInfo(), id, fields, item);
		}

		private bool LoadId3Info(w3hid id, PropertyList item)
		{
			int[] fields =
			{
				CGlobals.Id3Artist,
				CGlobals.Id3Album,
				CGlobals.Id3Title,
				CGlobals.Id3Genre,
				CGlobals.Id3Track,
				CGlobals.Id3Duration,
				CGlobals.Id3Year,
				CGlobals.Id3Bitrate,
				CGlobals.Id3SampleRate,
				CGlobals.Id3Channels,
				CGlobals.Id3Comments
			};
			return ParseLoadInfoQuery(w3SqlQueries.loadId3Tags(), id, fields, item);
		}

		private bool LoadExifInfo(w3hid id, PropertyList item)
		{
			int[] fields =
			{
				CGlobals.ExifCameraMake,
				CGlobals.ExifCameraModel,
				CGlobals.ExifComments,
				CGlobals.ExifVersion,
				CGlobals.ExifWidth,
				CGlobals.ExifHeight,
				CGlobals.ExifOrientation,
				CGlobals.ExifFlashUsed,
				CGlobals.ExifIsColor,
				CGlobals.ExifProcess,
				CGlobals.ExifWhiteBalance,
				CGlobals.ExifMeteringMode,
				CGlobals.ExifExposureProgram,
				CGlobals.ExifIsoEquivalent,
				CGlobals.ExifCompressionLevel,
				CGlobals.ExifFocalLength,
				CGlobals.ExifExposureTime,
				CGlobals.ExifAperture,
				CGlobals.ExifDistance,
				CGlobals.ExifCCDWidth,
				CGlobals.ExifExposureBias,
				CGlobals.ExifFocalPlaneXResolution,
				CGlobals.ExifFocalPlaneYResolution,
				CGlobals.ExifFocalPlaneResolutionUnits,
				CGlobals.ExifXResolution,
				CGlobals.ExifYResolution,
				CGlobals.ExifResolutionUnit,
				CGlobals.ExifBrightness,
				CGlobals.ExifDateTaken
			};
			return ParseLoadInfoQuery(w3SqlQueries.loadExifInfo(), id, fields, item);
		}

		public bool ForeignKeys(bool on)
		{
			return Pragma("foreign_keys", on);
		}

		private bool Pragma(string key, bool on)
		{
			try
			{
				var command = new SQLiteCommand(w3SqlQueries.Pragma(key, on), _db);
				command.ExecuteNonQuery();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Copies one row into item by position: column i goes to fields[i]. No rows means the
		/// section is absent, which counts as success. A column count that differs from
		/// fields.Length fails, so a query change needs the matching array to change too.
		/// </summary>
		private bool ParseLoadInfoQuery(string sql, w3hid id, int[] fields, PropertyList item)
		{
			try
			{
				var command = new SQLiteCommand(sql, _db);
				command.Parameters.Add(new SQLiteParameter("@id_item", id));
				using (var reader = command.ExecuteReader())
				{
					// Checked before Read so that "no data" is told apart from a read failure.
					if (!reader.HasRows)
					{
						return true;
					}
					if (!reader.Read())
					{
						Logger.WriteLine(string.Format("ParseLoadInfoQuery can't read for sql={0}", sql), Logger.Levels.DebugMessage);
						return false;
					}
					if (reader.FieldCount != fields.Length)
					{
						Logger.WriteLine(string.Format("ParseLoadInfoQuery FieldCount ({0}) != fields.Length ({1}) for sql={2}", reader.FieldCount, fields.Length, sql), Logger.Levels.DebugMessage);
						return false;
					}
					for (int i = 0; i < fields.Length; i++)
					{
						item.SetValue(fields[i], reader[i]);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Logger.WriteLine(string.Format("ParseLoadInfoQuery exception: {0}; details below:", ex.Message), Logger.Levels.CriticalError);
				Logger.WriteLine(ex, Logger.Levels.CriticalError);
				return false;
			}
		}

		/// <summary>
		/// Returns list of straight children for the specified parent
		/// </summary>
		/// <param name="idParentStrict"></param>
		/// <param name="onlyFolders"></param>
		/// <returns></returns>
		public List<w3hid> ListChildsStrict(w3hid idParentStrict, bool onlyFolders)
		{
			// Always returns a list. A query error gives an empty list, just as no children does.
			List<w3hid> results;
			bool bResult = ListChildItems(w3SqlQueries.DbTables.tableStrict, idParentStrict, out results, onlyFolders);
			return bResult ? results : new List<w3hid>();
		}

		/// <summary>
		/// Returns list of decent children for the specified parent
		/// </summary>
		/// <param name="idParentDecent"></param>
		/// <param name="onlyFolders"></param>
		/// <returns></returns>
		public List<w3hid> ListChildsDecent(w3hid idParentDecent, bool onlyFolders)
		{
			List<w3hid> results;
			bool bResult = ListChildItems(w3SqlQueries.DbTables.tableDecent, idParentDecent, out results, onlyFolders);
			return bResult ? results : new List<w3hid>();
		}

		/// <summary>
		/// Lists childs by a parent
		/// </summary>
		/// <param name="table"></param>
		/// <param name="idParent"></param>
		/// <param name="results"></param>
		/// <param name="onlyFolders"></param>
		/// <returns></returns>
		private bool ListChildItems(w3SqlQueries.DbTables table, w3hid idParent, out List<w3hid> results, bool onlyFolders)
		{
			results = new List<w3hid>();
			try
			{
				var command = new SQLiteCommand(w3SqlQueries.listChildItems(table, onlyFolders), _db);
				command.Parameters.Add(new SQLiteParameter("@id_parent", idParent));
				using (var reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						try
						{
							results.Add(Convert.ToUInt64(reader.GetValue(0)));
						}
						catch (Exception)
						{
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Finds an ascendant item which has a matching record in w3_volume table
		/// </summary>
		/// <param name="idItem"></param>
		/// <returns></returns>
		public w3hid FindVolumeRecordForItem(w3hid idItem)
		{
			//Get all ids of files that belong to strict tree - scan depth is limitless
			//Root item (volume record is a root item) will be the first one
			try
			{
				List<w3hid> chain = new List<w3hid>();
				GetItemPath(w3SqlQueries.DbTables.tableStrict, idItem, ref chain);
				// The chain always holds at least idItem, so index 0 exists. Any exception in the
				// walk gives 0.
				return chain[0];
			}
			catch (Exception)
			{
			}
			return 0;
		}

		/// <summary>
		/// Gets file path for an item
		/// </summary>
		/// <param name="table"></param>
		/// <param name="id"></param>
		/// <param name="path"></param>
		private void GetItemPath(w3SqlQueries.DbTables table, w3hid id, ref List<w3hid> path)
		{
			// Inserts at the front so the finished list runs from root to item. Recursion ends at
			// parent 0, and the depth of the recursion equals the depth of the tree.
			path.Insert(0, id);
			w3hid parent = GetParentForItem(id, table);
			if (parent != 0)
			{
				GetItemPath(table, parent, ref path);
			}
		}

		/// <summary>
		/// Lists full descendant tree of the virtual tree
		/// </summary>
		/// <param name="idParent"></param>
		/// <param name="onlyFolders">true for folders only, false for all files and folders</param>
		/// <param name="excludeArchiveContents"></param>
		/// <param name="depth">This depth deepness (root element has level 1). Set 0 for infinite depth</param>
		/// <returns></returns>
		public List<w3hid> ListWholeBranchDecent(w3hid idParent, bool onlyFolders, bool excludeArchiveContents, int depth = 0)
		{
			// Level 1 means the direct children. For example, depth 2 returns children and
			// grandchildren. idParent itself is never included.
			List<w3hid> result = new List<w3hid>();
			ListWholeBranch(w3SqlQueries.DbTables.tableDecent, idParent, ref result, onlyFolders, excludeArchiveContents, depth, 1);
			return result;
		}

		/// <summary>
		/// Lists full strict children tree of the virtual tree
		/// </summary>
		/// <param name="idParent"></param>
		/// <param name="onlyFolders">true for folders only, false for all files and folders</param>
		/// <param name="excludeArchiveContents"></param>
		/// <param name="depth">This depth deepness (root element has level 1). Set 0 for infinite depth</param>
		/// <returns></returns>
		public List<w3hid> ListWholeBranchStrict(w3hid idParent, bool onlyFolders, bool excludeArchiveContents, int depth = 0)
		{
			List<w3hid> result = new List<w3hid>();
			ListWholeBranch(w3SqlQueries.DbTables.tableStrict, idParent, ref result, onlyFolders, excludeArchiveContents, depth, 1);
			return result;
		}

		/// <summary>
		/// Faster than w3db::ListWholeBranchStrict. Returns list of all ids in strict branch for the root specified
		/// </summary>
		/// <param name="idParent"></param>
		/// <returns></returns>
		public List<w3hid> ListWholeBranchStrictFull(w3hid idParent)
		{
			return ListWholeBranchRecursiveQuery(w3SqlQueries.DbTables.tableStrict, idParent);
		}

		/// <summary>
		/// Faster than w3db::ListWholeBranchDecent. Returns list of all ids in decent branch for the root specified
		/// </summary>
		/// <param name="idParent"></param>
		/// <returns></returns>
		public List<w3hid> ListWholeBranchDecentFull(w3hid idParent)
		{
			return ListWholeBranchRecursiveQuery(w3SqlQueries.DbTables.tableDecent, idParent);
		}

		/// <summary>
		/// Lists full tree of items
		/// Note that idParent folder also will be present in results
		/// </summary>
		/// <param name="table"></param>
		/// <param name="idParent"></param>
		/// <returns></returns>
		private List<w3hid> ListWholeBranchRecursiveQuery(w3SqlQueries.DbTables table, w3hid idParent)
		{
			List<w3hid> result = new List<w3hid>();
			try
			{
				var command = new SQLiteCommand(w3SqlQueries.listWholeBranchRecursive(table), _db);
				command.Parameters.Add(new SQLiteParameter("@id_root", idParent));
				using (var reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						try
						{
							result.Add(Convert.ToUInt64(reader.GetValue(0)));
						}
						catch (Exception)
						{
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
				return null;
			}
			return result;
		}

		/// <summary>
		/// Depth-first traversal. A failure listing a nested branch drops that branch silently.
		/// Only a failure at the top level returns false.
		/// </summary>
		private bool ListWholeBranch(w3SqlQueries.DbTables table, w3hid idParent, ref List<w3hid> results, bool onlyFolders, bool excludeArchiveContents, int depth, int currentLevel)
		{
			//1. Get children
			List<w3hid> childItems;
			bool bResult = ListChildItems(table, idParent, out childItems, onlyFolders);
			if (!bResult)
			{
				return false;
			}
			//2. Add them to results
			results.AddRange(childItems);
			// Return if max depth is gained
			if (depth > 0 && currentLevel >= depth)
			{
				return true;
			}
			//3. Iterate recursively
			foreach (var childItem in childItems)
			{
				// Archives are still listed themselves. Only their contents are skipped.
				if (excludeArchiveContents && CGlobals.ArchiveFileType == GetItemType(childItem))
				{
					continue;
				}
				ListWholeBranch(table, childItem, ref results, onlyFolders, excludeArchiveContents, depth, currentLevel + 1);
			}
			return true;
		}


		/// <summary>
		/// Deletes whole decent branch (does not delete anything anywhere out of database file, on file shall be changed)
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool DeleteBranch(w3hid id)
		{
			// The parent is read before deleting, because the decent link is gone afterwards.
			w3hid oldRoot = GetParentForItem(id, w3SqlQueries.DbTables.tableDecent);
			if (!DeleteFromDecent(id))
			{
				return false;
			}
			// update new root size
			if (oldRoot > w3Consts.W3_ID_TOP_LEVEL_LAST)
			{
				return UpdateFolderSize(oldRoot, true);
			}
			return true;
		}

		private bool DeleteFromDecent(w3hid id)
		{
			try
			{
				var command = new SQLiteCommand(w3SqlQueries.deleteFromDecent(), _db);
				command.Parameters.Add(new SQLiteParameter("@id_item", id));
				command.ExecuteNonQuery();
				return true;
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
				return false;
			}
		}

		/// <summary>
		/// Recreates last sync results table
		/// </summary>
		public void RecreateSyncResultsTable()
		{
			try
			{
				var command = new SQLiteCommand(w3SqlQueries.reCreateTableLastSyncResults(), _db);
				command.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
			}
		}

		/// <summary>
		/// Saves last sync results to tempdb table last_sync_result_table
		/// </summary>
		/// <param name="list"></param>
		/// <param name="code"></param>
		public void SaveLastSyncResults(List<w3hid> list, int code)
		{
			try
			{
				var cmd = new SQLiteCommand(w3SqlQueries.insertLastSyncResult(), _db);
				cmd.Parameters.Add(new SQLiteParameter("@id_item", DbType.AnsiString));
				cmd.Parameters.Add(new SQLiteParameter("@status", code));
				foreach (w3hid id in list)
				{
					cmd.Parameters[0].Value = id;
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
			}
		}
	}
}
