/*
 * Wraps one sqlite-net async connection that holds all of the app's local tables. The constructor
 * blocks until every table exists, so no query runs before its table is there. Most methods handle
 * a single table and follow a few patterns: read all rows, save (update or insert by key), delete
 * one row, insert a batch in one transaction, delete every row, or drop and recreate the table.
 * The news methods link a news row to its media rows through a shared refNumber instead of the row
 * ID. Several methods wait on a task's Result, which makes them run synchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuanoVio.Modals;
using QuanoVio.UserModModals;
using SQLite;

namespace QuanoVio.Services
{
    public class QuanoVioDatabase
    {
        /// <summary>
        /// The only connection, opened in the constructor and used by every method, so all work
        /// goes to the same database file.
        /// </summary>
        readonly SQLiteAsyncConnection database;

        public QuanoVioDatabase(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);

            // CreateTableAsync creates the table when it is missing. Wait() blocks the constructor
            // until each table is ready, so callers can query as soon as the instance exists.
            database.CreateTableAsync<ContactUsVM>().Wait();
            database.CreateTableAsync<DeletedNewsList>().Wait();
            database.CreateTableAsync<NewsAndPromotionsDBModal>().Wait();
            database.CreateTableAsync<NewsAndPromotionsMediaModal>().Wait();
            database.CreateTableAsync<BranchLocatorVM>().Wait();
            database.CreateTableAsync<ForexRatesDBModal>().Wait();
            database.CreateTableAsync<RegisterUser>().Wait();
            database.CreateTableAsync<DDTTCharges>().Wait();
            database.CreateTableAsync<DDTTRates>().Wait();
            database.CreateTableAsync<OrderUserVM>().Wait();
            database.CreateTableAsync<DDTTRatesDBModal>().Wait();
            database.CreateTableAsync<DDTTServiceChargesDBModal>().Wait();
            database.CreateTableAsync<ForexItem>().Wait();
        }

        #region News
        public Task<List<NewsAndPromotionsDBModal>> GetNewsAndPromotionsDBModalAsync()
        {
            return database.Table<NewsAndPromotionsDBModal>().ToListAsync();
        }

        public Task<int> SaveNewsAndPromotionsDBModalAsync(NewsAndPromotionsDBModal item)
        {
            // An ID of 0 marks a row that has not been stored yet, so it is inserted. Any other ID
            // is updated in place. An update whose ID matches no row changes 0 rows and inserts
            // nothing.
            if (item.ID != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }

        public Task<int> DeleteNewsAndPromotionsDBModalAsync(NewsAndPromotionsDBModal item)
        {
            return database.DeleteAsync(item);
        }

        public Task<int> GetLastInsertedRowIDNewsAndPromotionsDBModal()
        {
            // SQLite's last_insert_rowid() is tied to the connection. It gives the rowid of the
            // latest insert on this connection into any table. The FROM clause only decides how
            // many times that value is repeated, and ExecuteScalar reads the first one.
            return database.ExecuteScalarAsync<int>("SELECT last_insert_rowid() FROM [NewsAndPromotionsDBModal]");
        }
        #endregion

        #region NewsAndPromotionsMediaModal
        public Task<List<NewsAndPromotionsMediaModal>> GetNewsAndPromotionsMediaModalAsync(string refNumber)
        {
            // The refNumber is bound to the ? placeholder, not joined into the SQL text. An
            // unknown refNumber gives an empty list.
            string sql = "SELECT * FROM [NewsAndPromotionsMediaModal] WHERE [refNumber] = ? ";
            return database.QueryAsync<NewsAndPromotionsMediaModal>(sql, refNumber);
        }

        public Task<int> SaveNewsAndPromotionsMediaModalAsync(NewsAndPromotionsMediaModal item)
        {
            if (item.ID != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }

        public Task<int> BulkSaveNewsMedia(List<NewsAndPromotionsMediaModal> items)
        {
            // Passing true inserts the whole list in one transaction, so a failing row rolls back
            // the entire batch. The result is the number of rows inserted.
            return database.InsertAllAsync(items,true);
        }

        public Task<int> DeleteNewsAndPromotionsMediaModalAsync(NewsAndPromotionsDBModal item)
        {
            return database.DeleteAsync(item);
        }
        #endregion

        #region ContactUs
        public Task<int> BulkSaveContactUs(List<ContactUsVM> items)
        {
            return database.InsertAllAsync(items, true);
        }

        public Task<List<ContactUsVM>> GetContactUsAsync()
        {
            return database.Table<ContactUsVM>().ToListAsync();
        }

        public Task<int> SaveContactUsAsync(ContactUsVM item)
        {
            if (item.ID != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }

        public Task<int> DeleteContactUsAsync(ContactUsVM item)
        {
            return database.DeleteAsync(item);
        }
        #endregion

        #region ForexRates
        public Task<int> BulkSaveForexRatesItem(List<ForexItem> items)
        {
            return database.InsertAllAsync(items, true);
        }


        /// <summary>
        /// Removes every row but keeps the table and its schema. Returns how many rows were
        /// removed.
        /// </summary>
        public Task<int> DeleteAllForexRatesItem()
        {
            return database.DeleteAllAsync<ForexItem>();
        }

        public Task<ForexItem> GetForexRatesItem(ForexItem item)
        {
            // Matches on Title only and returns the first such row, or null when no row has that
            // Title.
            return database.Table<ForexItem>().Where(x=>x.Title==item.Title).FirstOrDefaultAsync();
        }

        public Task<List<ForexItem>> GetForexRatesItemAsync()
        {
            return database.Table<ForexItem>().ToListAsync();
        }

        public Task<int> SaveForexRatesItemAsync(ForexItem item)
        {
            // Result waits synchronously for the lookup to finish. Title acts as the uniqueness
            // check: saving "X" twice inserts once and returns 1, then returns a completed 0 the
            // second time. An existing row is never updated here.
            var db = database.Table<ForexItem>().Where(x => x.Title == item.Title).ToListAsync();
            if (db.Result.Count == 0)
            {
                return database.InsertAsync(item);
            }
            else { return Task.FromResult(0); }
        }

        public Task<int> DeleteForexRatesItemAsync(ForexItem item)
        {
            // Only the first row with a matching Title is deleted. Any other rows with the same
            // Title stay. When nothing matches, the method returns a completed 0 without touching
            // the database.
            var db = database.Table<ForexItem>().Where(x => x.Title == item.Title).ToListAsync();
            if (db.Result.Count > 0)
            {
                var dbItem = db.Result[0];
                var dbList = db.Result;
                return database.DeleteAsync(dbList[0]);
            }
            else { return Task.FromResult(0); }
        }




        #region DeletedNewsList

        public Task<List<DeletedNewsList>> GetDeletedNewsListAsync()
        {
            return database.Table<DeletedNewsList>().ToListAsync();
        }

        public Task<int> SaveDeletedNewsListAsync(DeletedNewsList item)
        {
            if (item.ID != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }

        public Task<int> DeleteDeletedNewsListAsync(DeletedNewsList item)
        {
            return database.DeleteAsync(item);
        }
        #endregion

        #endregion

        #region News
        /// <summary>
        /// Runs one media query for each news row and builds Image and ImagePath as parallel lists,
        /// so index i in both lists comes from the same media row. Reads go through App.Database,
        /// not this instance's connection. An empty news table gives an empty list.
        /// </summary>
        public async Task<List<NewsAndPromotionsVM>> GetNewsAndPromotionsAsync()
        {
            List<NewsAndPromotionsVM> newslistVM = new List<NewsAndPromotionsVM>();
            List<NewsAndPromotionsDBModal> listNewsDB = await App.Database.GetNewsAndPromotionsDBModalAsync();
            if (listNewsDB.Count > 0)
            {
                foreach (var item in listNewsDB)
                {
                    List<byte[]> newsImageList = new List<byte[]>();
                    List<string> newsImagePathList = new List<string>();
                    List<NewsAndPromotionsMediaModal> list = await App.Database.GetNewsAndPromotionsMediaModalAsync(item.refNumber);
                    foreach (var itemMedia in list)
                    {
                        newsImageList.Add(itemMedia.Image);
                        newsImagePathList.Add(itemMedia.ImagePath);
                    }
                    newslistVM.Add(new NewsAndPromotionsVM
                    {
                        ID = item.ID,
                        Header = item.Header,
                        Description = item.Description,
                        ReleaseDate = item.ReleaseDate,
                        Image = newsImageList,
                        ImagePath = newsImagePathList,
                        RefNumber = item.refNumber
                });
                }
            }
            return newslistVM;
        }

        /// <summary>
        /// The two deletes are separate statements with no shared transaction. A DELETE returns no
        /// rows, so the returned list is empty and carries no count.
        /// </summary>
        public async Task<List<int>> DeleteNewsAndPromotionsAsync(string refNumber)
        {
            // The media go first, and the news row only once they are gone.
            await database.QueryAsync<int>("DELETE FROM [NewsAndPromotionsMediaModal] WHERE [refNumber] = ?", refNumber);
            return await database.QueryAsync<int>("DELETE FROM [NewsAndPromotionsDBModal] WHERE [refNumber] = ?", refNumber);
        }

        public async Task SaveNewsAndPromotionsAsync(NewsAndPromotionsVM item)
        {
            // Only the content fields are copied. The media rows are tied to this row by
            // refNumber, so the new row's ID is never read back.
            NewsAndPromotionsDBModal DBModal = new NewsAndPromotionsDBModal
            {
                Description = item.Description,
                Header = item.Header,
                ReleaseDate = item.ReleaseDate,
                refNumber = item.RefNumber
            };
            await database.InsertAsync(DBModal);


            List<NewsAndPromotionsMediaModal> newsMedia = new List<NewsAndPromotionsMediaModal>();
            // Loops over ImagePath and reads Image at the same index. Image must therefore have at
            // least as many entries as ImagePath: with 3 paths and 2 images, the third pass
            // throws. Extra images past the path count are ignored.
            for (int i = 0; i < item.ImagePath.Count; i++)
            {
                string imagePath = item.ImagePath[i];
                byte[] image = item.Image[i];
                newsMedia.Add(new NewsAndPromotionsMediaModal
                {
                    Image = image,
                    ImagePath = imagePath,
                    refNumber = DBModal.refNumber
                });
            }

            // With no paths, the batch insert is skipped and only the news row is stored.
            if (newsMedia.Count > 0)
            {
                await BulkSaveNewsMedia(newsMedia);
            }
        }
        #endregion

        #region BranchLocator
        public Task<int> BulkSaveBranchLocations(List<BranchLocatorVM> items)
        {
            return database.InsertAllAsync(items, true);
        }

        public Task<List<BranchLocatorVM>> GetBranchLocatorVMsAsync()
        {
            return database.Table<BranchLocatorVM>().ToListAsync();
        }

        /// <summary>
        /// Dropping removes both the rows and the old schema. Recreating then builds the table from
        /// the current class definition, whereas DeleteAllBranchLocatorsVM keeps the existing
        /// schema. The drop must finish before the create, which is why each step is awaited in
        /// turn.
        /// </summary>
        public async Task DropAndCreateBranchLocatorVM()
        {
            await database.DropTableAsync<BranchLocatorVM>();
            await database.CreateTableAsync<BranchLocatorVM>();
        }

        public Task<int> DeleteAllBranchLocatorsVM()
        {
            return database.DeleteAllAsync<BranchLocatorVM>();
        }
        #endregion

        #region ForexRates

        public Task<int> BulkSaveForexRates(List<ForexRatesDBModal> items)
        {
            return database.InsertAllAsync(items, true);
        }

        public Task<List<ForexRatesDBModal>> GetForexRatesDBModalsAsync()
        {
            return database.Table<ForexRatesDBModal>().ToListAsync();
        }

        public async Task DropAndCreateForexRatesDBModal()
        {
            await database.DropTableAsync<ForexRatesDBModal>();
            await database.CreateTableAsync<ForexRatesDBModal>();
        }

        public Task<int> DeleteAllForexRates()
        {
            return database.DeleteAllAsync<ForexRatesDBModal>();
        }

        #endregion

        #region DDTT rates
        
        public Task<List<DDTTRates>> GetDDTTratesTable()
        {
            return database.Table<DDTTRates>().ToListAsync();

        }

        /// <summary>
        /// Writes to the DDTTRates table. BulkSaveDDTTRates just below differs only in letter case
        /// and writes to the DDTTRatesDBModal table.
        /// </summary>
        public Task<int> BulkSaveDDTTrates(List<DDTTRates> ddttr)
        {
            return database.InsertAllAsync(ddttr, true);
        }
        public Task<int> BulkSaveDDTTRates(List<DDTTRatesDBModal> items)
        {
            return database.InsertAllAsync(items, true);
        }

        /// <summary>
        /// Empties DDTTRates. DeleteAllDDTTRates further down empties DDTTRatesDBModal instead.
        /// </summary>
        public Task<int> DeleteAllDDTTrates()
        {
            return database.DeleteAllAsync<DDTTRates>();
        }

        public Task<List<DDTTRatesDBModal>> GetDDTTRatesDBModalsAsync()
        {
            return database.Table<DDTTRatesDBModal>().ToListAsync();
        }

        public async Task DropAndCreateDDTTRatesDBModal()
        {
            await database.DropTableAsync<DDTTRatesDBModal>();
            await database.CreateTableAsync<DDTTRatesDBModal>();
        }

        public Task<int> DeleteAllDDTTRates()
        {
            return database.DeleteAllAsync<DDTTRatesDBModal>();
        }
        #endregion

        #region DDTT charges

        public Task<List<DDTTCharges>> GetDDTTchargesListAsync()
        {
            return database.Table<DDTTCharges>().ToListAsync();
        }

        /// <summary>
        /// Runs the same query as GetDDTTchargesListAsync.
        /// </summary>
        public Task<List<DDTTCharges>> GetDDTTchargesTable()
        {
            return database.Table<DDTTCharges>().ToListAsync();
        }

        public Task<int> DeleteAllDDTTcharges()
        {
            return database.DeleteAllAsync<DDTTCharges>();
        }

        /// <summary>
        /// Writes to the DDTTCharges table. BulkSaveDDTTCharges below writes to the
        /// DDTTServiceChargesDBModal table.
        /// </summary>
        public Task<int> BulkSaveDDTTcharges(List<DDTTCharges> ddttch)
        {
            return database.InsertAllAsync(ddttch, true);

        }
        public Task<int> BulkSaveDDTTCharges(List<DDTTServiceChargesDBModal> items)
        {
            return database.InsertAllAsync(items, true);

        }

        public Task<List<DDTTServiceChargesDBModal>> GetDDTTChargesModalsAsync()
        {
            return database.Table<DDTTServiceChargesDBModal>().ToListAsync();
        }

        public async Task DropAndCreateDDTTChargesDBModal()
        {
            await database.DropTableAsync<DDTTServiceChargesDBModal>();
            await database.CreateTableAsync<DDTTServiceChargesDBModal>();
        }

        public Task<int> DeleteAllDDTTCharges()
        {
            return database.DeleteAllAsync<DDTTServiceChargesDBModal>();
        }
        #endregion

        #region RegisterUser

        public Task<List<RegisterUser>> GetRegisterUser()
        {
            return database.Table<RegisterUser>().ToListAsync();
        }

        public Task<int> SaveRegisterUserAsync(RegisterUser item)
        {
            // RegisterUser uses UID as its auto-increment key, so a UID of 0 means the user has
            // not been stored yet.
            if (item.UID != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }

        /// <summary>
        /// Blocks until all users are removed and then all orders. Both tables stay in place, and
        /// no other table is changed.
        /// </summary>
        public void DeleteLocalDB()
        {
            database.DeleteAllAsync<RegisterUser>().Wait();
            database.DeleteAllAsync<OrderUserVM>().Wait();
        }

        #endregion

        #region  OrderUserVM
        public Task<List<OrderUserVM>> GetOrdersListAsync()
        {
            return database.Table<OrderUserVM>().ToListAsync();
        }

        public Task<int> BulkSaveOrderAsync(List<OrderUserVM> orderUserVMs)
        {
            return database.InsertAllAsync(orderUserVMs, true);
        }

        public Task<int> SaveOrderAsync(OrderUserVM item)
        {
            if (item.ID != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }

        public Task<int> DeleteOrderAsync(OrderUserVM item)
        {
            return database.DeleteAsync(item);
        }

        public async Task DropAndCreateOrderUserVM()
        {
            await database.DropTableAsync<OrderUserVM>();
            await database.CreateTableAsync<OrderUserVM>();
        }

        /// <summary>
        /// Removes every row of the OrderUserVM table.
        /// </summary>
        public Task<int> DeleteAllDeliveryScheduleDetailAsync()
        {
            return database.DeleteAllAsync<OrderUserVM>();
        }

        /// <summary>
        /// Deletes from the OrderUserVM table by primary key, just like DeleteOrderAsync.
        /// </summary>
        public Task<int> DeleteDeliveryScheduleDetailAsync(OrderUserVM item)
        {
            return database.DeleteAsync(item);
        }

        #endregion
    }
}
