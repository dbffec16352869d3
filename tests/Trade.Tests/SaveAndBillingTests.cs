using System;
using form;
using kairo.unity.io;
using kairo.unity.ui;
using main;
using store;
using system.billing;
using Xunit;

namespace Trade.Tests
{
	/// <summary>The saves and the billing deliveries, through AppData and MyBilling in this process.</summary>
	public class SaveAndBillingTests
	{
		/// <summary>The application with one plain form on top, and fresh stores of saves.</summary>
		private static AppData Start()
		{
			// The application and its form are created only on the first call; later calls reuse
			// them and replace only the save folder and the stores.
			if (IApplication.GetCurrentApp() == null)
			{
				new IApplication(FormManager.GetInstance());
				FormManager.GetInstance().Push(new MyFormBase(99));
				Canvas.GetInstance().Tick();
			}
			// Set before the record store calls, so that they work in the new folder.
			Environment.SetEnvironmentVariable("TRADE_DATA", ProgramRun.NewDataFolder());
			RecordStore.CreateRecordStore();
			RecordStore rs = RecordStore.OpenRecordStore(0);
			// Store 0 gets five records before the system save is initialised.
			for (int i = 0; i < 5; i++)
			{
				rs.AddRecord(16);
			}
			rs.CloseRecordStore();
			AppData apdat = AppData.GetInstance();
			apdat.InitSystemSaveData();
			return apdat;
		}

		[Fact]
		public void SystemSaveComesBackAsWritten()
		{
			AppData apdat = Start();
			apdat.sysSave_.ints[4] = 5;
			apdat.SetHighScore(123456789012L);
			apdat.sysSave_.strs[0] = "海风港";

			apdat.SaveSystem();
			// Clearing the field means the asserts can only see what LoadSystem rebuilt.
			apdat.sysSave_ = null;

			Assert.True(apdat.LoadSystem());
			Assert.Equal(5, apdat.sysSave_.ints[4]);
			Assert.Equal(123456789012L, apdat.GetHighScore());
			Assert.Equal("海风港", apdat.sysSave_.strs[0]);
		}

		[Fact]
		public void WholeGameComesBackThroughSaveGameAndLoadGame()
		{
			AppData apdat = Start();
			string server = ProgramRun.StartServer(106);
			RecordStore rs = RecordStore.OpenRecordStore(1);
			foreach (string file in AppData.strDatFileName_)
			{
				foreach (byte[] record in apdat.PhpDlFile(server, file))
				{
					rs.AddRecord(record);
				}
			}
			rs.CloseRecordStore();
			apdat.NewGame(1);
			apdat.save_.strs[0] = "海风港";
			for (int i = 0; i < 200; i++)
			{
				foreach (game.Country c in apdat.countries_)
				{
					c.Update();
				}
			}
			apdat.save_.lngs[0] = 4321;

			apdat.SaveGame();
			// This is record 2 of store 0 as SaveGame wrote it; after NewGame(0), LoadGame(1) and
			// another save, the same bytes must come back.
			byte[] saved = RecordStore.ReadRecord(0, 2);
			apdat.NewGame(0);
			apdat.LoadGame(1);
			apdat.SaveGame();

			Assert.Equal(4321, apdat.save_.lngs[0]);
			Assert.Equal("海风港", apdat.sysSave_.strs[3]);
			Assert.Equal(saved, RecordStore.ReadRecord(0, 2));
		}

		private static MyBilling Billing(int tickets)
		{
			AppData apdat = Start();
			AppStore.ResetForTest();
			// 33 ints, so that index 32, the tickets, exists.
			apdat.save_ = new SaveProperty(33, 1, 1, 0);
			apdat.save_.ints[32] = tickets;
			MyBilling billing = MyBilling.GetInstance();
			billing.Init();
			billing.NewGame(false);
			return billing;
		}

		[Fact]
		public void TicketsAreDeliveredUpTo999AndTheRestWaits()
		{
			MyBilling billing = Billing(995);
			AppStore.GrantForTest("ticket_10_case0_00");

			billing.RegistApplyTask(false);
			// 995 + 10 would pass 999, so the count stays at 995.
			billing.UpdateApplyTask(true);
			Assert.Equal(995, AppData.GetInstance().save_.ints[32]);

			AppData.GetInstance().save_.ints[32] = 980;
			// With no new grant, the waiting pack is delivered now: 980 + 10 = 990.
			billing.UpdateApplyTask(true);
			Assert.Equal(990, AppData.GetInstance().save_.ints[32]);
		}

		[Fact]
		public void ARefundTakesTheAdRemovalBack()
		{
			MyBilling billing = Billing(0);
			AppStore.GrantForTest("ad_off_case0");
			billing.RegistApplyTask(false);
			billing.UpdateApplyTask(true);
			Assert.NotEqual(0, billing.GetItem(0).GetState());

			AppStore.RefundForTest("ad_off_case0");
			billing.RegistApplyTask(false);
			billing.UpdateApplyTask(true);
			Assert.Equal(0, billing.GetItem(0).GetState());
		}
	}
}
