/*
 * Supplies SQL text for a SQLite catalog database as static methods that only build strings;
 * callers bind the @-named parameters. Items live in w3_items, and their tree position is stored
 * in one of two parent tables, w3_decent or w3_strict, selected through DbTables. Per-item details
 * go in side tables keyed by id_item. Many writes use INSERT OR REPLACE, so saving an item again
 * overwrites its row instead of failing on the key.
 */
using System;

namespace jalriRen.pellaNix
{
    /// <summary>
    /// Class with common SQL queries. All statements have constant parameter names (see *Info parameters)
    /// </summary>
    static class w3SqlQueries
    {
        /// <summary>
        /// Every method here only tests for tableDecent, so tableNone behaves like tableStrict.
        /// </summary>
        public enum DbTables { tableNone, tableDecent, tableStrict };

        public static string linkThisItemAndLocation()
        {
            return "insert or replace into w3_location_links (id_item, id_location) values (@id_item, @id_location)";
        }

        public static string linkItemAndTag()
        {
            return "insert or replace into w3_keyword_links (id_item, id_keyword) values (@id_item, @id_keyword)";
        }

        /// <summary>
        /// Looks up a tag by name and type in w3_items, so a tag is an ordinary item whose id also
        /// appears in w3_keywords.
        /// </summary>
        public static string findTag()
        {
            return "select id from w3_items where name = @tagName and itype = @type";
        }

        public static string addTag()
        {
            // Stores only the id. loadAllTags reads names back from w3_items, so a keyword id
            // without a matching item row is not listed.
            return "insert into w3_keywords (id_keyword) values (@id_keyword)";
        }

        public static string loadAllTags()
        {
            return "select name, id from w3_items where id in (select id_keyword from w3_keywords)";
        }

        public static string insertVolumeRecord()
        {
            return "INSERT OR REPLACE INTO w3_volumes (id_volume) values (@id_volume)";
        }

        /// <summary>
        /// Builds "refcount = refcount + 1" or "refcount = refcount - 1" for one w3_strict row. The
        /// sign is the only varying part, so no caller text reaches the SQL.
        /// </summary>
        public static string changeBranchRefs(bool increment)
        {
            return string.Format("update w3_strict set refcount = refcount {0} 1 where id_item = @id_item", (increment ? '+' : '-'));
        }

        public static string updateSearchIndex()
        {
            return "insert or replace into w3_searchIndex(id_item, data) values(@id_item, @data)";
        }

        public static string insertIntoStrict()
        {
            // New strict rows start with a refcount of 0, which changeBranchRefs then adjusts.
            return "insert into w3_strict (id_item, id_parent, refcount) values (@id_item, @id_parent, 0)";
        }

        public static string insertIntoDecent()
        {
            return "insert into w3_decent (id_item, id_parent, expanded) values (@id_item, @id_parent, 0)";
        }

        public static string insertEmptyItem()
        {
            // Inserts a row with only an empty name, so the database assigns the id;
            // saveCommonInfo can later replace that row under the same id.
            return "INSERT INTO w3_items (name) VALUES ('')";
        }

        public static string listSearchFields()
        {
            // In this LIKE pattern, % matches any suffix, so every property starting with
            // "search.index.field." matches.
            return "select value from w3_meta where property like 'search.index.field.%'";
        }

        public static string Pragma(string key, bool on)
        {
            return string.Format("pragma {0} = {1}", key, on ? "on" : "off");
        }

        public static string metaGet()
        {
            return "select value from w3_meta where property = @key";
        }

        public static string metaSet()
        {
            // This is a plain insert rather than INSERT OR REPLACE, so how a repeated key behaves
            // depends on the table definition; metaDelete can clear a key first.
            return "insert into w3_meta (property, value) values (@key, @value)";
        }

        public static string metaDelete()
        {
            return "delete from w3_meta where property = @key";
        }

        public static string transactionStart()
        {
            // The statements of a transaction go between this and exactly one of transactionCommit
            // or transactionRollback.
            return "BEGIN";
        }

        public static string transactionCommit()
        {
            return "COMMIT";
        }

        public static string transactionRollback()
        {
            return "ROLLBACK";
        }

        /// <summary>
        /// Constant parameters:
        /// 1) @id - Integer. Id of item in DB.
        /// 2) @name - String. Name of item.
        /// 3) @comments - String. Comments.
        /// 4) @flags - Value from EntryFlags enum.
        /// 5) @itype - Value from EntryType enum.
        /// 6) @rating - Integer.
        /// </summary>
        public static string saveCommonInfo()
        {
            return "INSERT OR REPLACE INTO w3_items (id, name, comments, flags, itype, rating) VALUES (@id, @name, @comments, @flags, @itype, @rating)";
        }

        public static string saveFileInfo()
        {
            return "INSERT OR REPLACE INTO w3_fileInfo (id_item, name, date_change, date_create, size, fileflags, md5, crc32) VALUES(@id_item, @name, @date_change, @date_create, @size, @fileflags, @md5, @crc32)";
        }

        public static string saveVolumeInfo()
        {
            return "INSERT OR REPLACE INTO w3_volumeInfo (id_item, filesys, volume_label, root_path, vtype, size_total, size_free, serial, disk_number, date_added, date_updated) VALUES(@id_item, @filesys, @volume_label, @root_path, @vtype, @size_total, @size_free, @serial, @disk_number, @date_added, @date_updated)";
        }

        public static string saveExifInfo()
        {
            // The last five columns are always written as empty strings, and loadExifInfo reads
            // none of them back.
            return "INSERT OR REPLACE INTO w3_exifInfo (id_item, camera_make, camera_model, comments, version, width, height, orientation, flash_used, is_color, process, white_ballance, metering_mode, exposure_prog, iso_equivalent, compression_level, focal_length, exposure_time, aperture_number, distance, ccd_width, exposure_bias, focal_plane_x_res, focal_plane_y_res, focal_plane_units, x_resolution, y_resolution, resolution_units, brightness, date_taken, author, copyright, title, subject, keywords) VALUES(@id_item, @camera_make, @camera_model, @comments, @version, @width, @height, @orientation, @flash_used, @is_color, @process, @white_ballance, @metering_mode, @exposure_prog, @iso_equivalent, @compression_level, @focal_length, @exposure_time, @aperture_number, @distance, @ccd_width, @exposure_bias, @focal_plane_x_res, @focal_plane_y_res, @focal_plane_units, @x_resolution, @y_resolution, @resolution_units, @brightness, @date_taken, '', '', '', '', '')";
        }

        public static string saveCustomFields()
        {
            return "INSERT OR REPLACE INTO w3_customfieldInfo (id_item, fields) VALUES (@id_item, @fields)";
        }

        public static string savePicture()
        {
            // The picture number is always 0, so each item holds at most one picture row written
            // here, and saving again replaces it.
            return "INSERT OR REPLACE INTO w3_picture (id_item, number, data) VALUES (@id_item, 0, @picture)";
        }

        public static string loadPictureInfo()
        {
            // Returns a count rather than the data, so it only tells whether a picture row exists.
            // Given savePicture's fixed number, the count is 0 or 1 for rows written here.
            return "SELECT count(*) FROM w3_picture WHERE  id_item = @id_item";
        }

        public static string updateFolderSize()
        {
            return "UPDATE w3_fileInfo SET size = @size WHERE id_item = @id_item";
        }

        public static string loadCommonInfo()
        {
            return "SELECT name, comments, rating, itype, flags FROM w3_items WHERE id = @id_item";
        }

        public static string loadFileInfo()
        {
            return "SELECT date_change, date_create, size, name, fileflags, md5, crc32 FROM w3_fileInfo WHERE id_item = @id_item";
        }

        public static string loadLocationInfo()
        {
            return "select sublocation FROM w3_locationInfo WHERE id_item = @id_item";
        }

        public static string loadVolumeInfo()
        {
            return "SELECT volume_label, serial, filesys, root_path, vtype, size_total, size_free, disk_number, date_added, date_updated FROM w3_volumeInfo WHERE id_item = @id_item";
        }

        public static string loadId3Tags()
        {
            return "SELECT artist, album, title, genre, track, duration, year, bitrate, sample_rate, channels, comments FROM w3_id3Info WHERE id_item = @id_item";
        }

        public static string loadExifInfo()
        {
            return "SELECT camera_make, camera_model, comments, version, width, height, orientation, flash_used, is_color, process, white_ballance, metering_mode, exposure_prog, iso_equivalent, compression_level, focal_length, exposure_time, aperture_number, distance, ccd_width, exposure_bias, focal_plane_x_res, focal_plane_y_res, focal_plane_units, x_resolution, y_resolution, resolution_units, brightness, date_taken FROM w3_exifInfo WHERE id_item = @id_item";
        }

        public static string saveId3Info()
        {
            // protected and lyrics are always written as empty strings, and loadId3Tags reads
            // neither.
            return "INSERT OR REPLACE INTO w3_id3Info (id_item, artist, album, title, genre, comments, year, track, duration, bitrate, sample_rate, channels, protected, lyrics) VALUES(@id_item, @artist, @album, @title, @genre, @comments, @year, @track, @duration, @bitrate, @sample_rate, @channels, '', '')";
        }
        public static string saveLocationInfo()
        {
            return "INSERT OR REPLACE INTO w3_locationInfo (id_item, sublocation) values (@id_item, @sublocation)";
        }

        /// <summary>
        /// Constant parameters:
        /// 1) @id_item - Integer. Id of item in DB. 
        /// </summary>
        public static string getItemType()
        {
            return "SELECT itype FROM w3_items WHERE id = @id_item";
        }

        /// <summary>
        /// Constant parameters:
        /// 1) @id_item - Integer. Id of item in DB. 
        /// </summary>
        public static string getItemParent(DbTables table)
        {
            return string.Format("SELECT id_parent FROM {0} WHERE id_item = @id_item", table == DbTables.tableDecent ? "w3_decent" : "w3_strict");
        }

        /// <summary>
        /// Constant parameters:
        /// 1) @id_item - Integer. Id of item in DB. 
        /// </summary>
        public static string recalcFolderSize(DbTables table)
        {
            // Sets a folder's size to the sum over its direct children only, as listed in the
            // chosen table. Deeper levels count only through their own folder rows, so folders
            // must be recalculated from the deepest upward. With no children, sum() yields NULL,
            // and the size becomes NULL.
            return "UPDATE w3_fileInfo set size = (select sum(size) from w3_fileInfo where id_item in (select id_item from " +
                ((table == DbTables.tableDecent) ? "w3_decent" : "w3_strict") +
                " where id_parent = @id_item)) where id_item = @id_item";
        }

        /// <summary>
        /// Constant parameters:
        /// 1) @id_parent - Integer. Id of item in DB. 
        /// </summary>
        public static string listChildItems(DbTables table, bool onlyFolders)
        {
            // With onlyFolders, this joins w3_items and keeps only rows whose itype is above 84.
            // For example, tableStrict with true gives "SELECT id_item FROM w3_strict t, w3_items
            // i where id_parent = @id_parent AND itype > 84 AND i.id = t.id_item".
            return "SELECT id_item FROM " + (DbTables.tableDecent == table ? "w3_decent t" : "w3_strict t") +
                (onlyFolders ? ", w3_items i " : " ") +
                "where id_parent = @id_parent" +
                (onlyFolders ? " AND itype > 84 AND i.id = t.id_item" : "");
        }

        public static string listWholeBranchRecursive(DbTables table)
        {
            // This recursive CTE is seeded with @id_root, not @id_item, and each step adds the
            // children of ids already found. The result is the root itself plus every descendant
            // at any depth, in one column named id.
            return "WITH RECURSIVE listChilds(id) AS(" +
                "VALUES(@id_root) " +
                "UNION ALL " +
                "SELECT " + (DbTables.tableDecent == table ? "w3_decent" : "w3_strict") + ".id_item " +
                "FROM " + (DbTables.tableDecent == table ? "w3_decent" : "w3_strict") +  " JOIN listChilds ON " + (DbTables.tableDecent == table ? "w3_decent" : "w3_strict") + ".id_parent = listChilds.id" +
                ")" +
                "select id FROM listChilds";
        }

        public static string deleteFromDecent()
        {
            return "delete from w3_decent where id_item = @id_item";
        }

        public static string reCreateTableLastSyncResults()
        {
            // Two statements share one string, so it must be run through an API that executes
            // every statement in it. The table is dropped and recreated empty, with untyped
            // columns.
            return "DROP TABLE IF EXISTS w3_lastSyncResults; CREATE TABLE IF NOT EXISTS w3_lastSyncResults (id_item, status);";
        }

        public static string insertLastSyncResult()
        {
            // A plain insert, so each call appends one row to the table that
            // reCreateTableLastSyncResults last emptied.
            return "INSERT INTO w3_lastSyncResults (id_item, status) VALUES (@id_item, @status)";
        }
    }
}
