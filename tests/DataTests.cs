/*
 * Checks the game's local SQLite data: an import through the ZooKeeper scene that fills it, a raw
 * read of one stored row, the DAO lookups built on it, and the config and server-list stores. Each
 * test starts from Play.Fresh and then either imports or copies the bundled database before the
 * DAOs read it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DataTests
{
	static string LastLog()
	{
		List<string> log = Play.Find("UI Root/Log").GetComponent<UITextList>().paragraphs;
		return log[log.Count - 1];
	}

	/// <summary>
	/// Counts the rows of each table through a new helper per query, finished before the next
	/// query, so that two imports can be compared table by table.
	/// </summary>
	static Dictionary<string, int> Rows()
	{
		var rows = new Dictionary<string, int>();
		foreach (string t in new[] { "config", "server", "product", "Gears", "GearSuit", "Meridian", "Skills", "Stage", "Goods", "Roads", "Treasure" })
		{
			DBHelper h = DBManager.getDBHelper();
			var r = h.ExecuteQuery("select count(*) from " + t);
			r.Read();
			rows[t] = r.GetInt32(0);
			h.Finish();
		}
		return rows;
	}

	/// <summary>A new phone with the database the game copies from StreamingAssets on its first start.</summary>
	static void Database()
	{
		Play.Fresh();
		// File.Copy is called without overwrite, so it throws if a database is already at the
		// target.
		File.Copy(Path.Combine(Application.streamingAssetsPath, "Swordman.sqlite"), Path.Combine(Application.persistentDataPath, "Swordman.sqlite"));
	}

	[Fact]
	public void TheImportFillsAFreshDatabaseThatTheDaosReadAndASecondImportGivesTheSameRows()
	{
		Play.Fresh();
		Play.Do("scene ZooKeeper", "call \"UI Root\" ImportAll");
		Assert.True(Play.Until(() => LastLog().Contains("All Done")));
		Dictionary<string, int> rows = Rows();
		Assert.DoesNotContain(0, rows.Values);

		string content;
		using (var db = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(Application.persistentDataPath, "Swordman.sqlite")))
		{
			db.Open();
			var cmd = db.CreateCommand();
			cmd.CommandText = "select Content from Gears where GID = @id";
			cmd.Parameters.AddWithValue("@id", 30101);
			content = (string)cmd.ExecuteScalar();
		}
		// The stored content is not plain text: the field name appears only after RC4.decode.
		Assert.DoesNotContain("gear_id", content);
		Assert.Contains("\"postion\":30102", RC4.decode(content, "RC4_KEY_PLACEHOLDER"));

		Assert.Equal(30102, GearDao.GetGearTemplateByID(30101).postion);
		Assert.Equal(Dot.DotType.Xuanyun, SkillDao.GetSkill(28).dot.Type);
		Assert.Equal(15, SkillDao.GetSkillByLvAndSchool(1, 2).id);
		Assert.Equal(1001, StageDao.GetPveStageGroup(1)[0].targetID);
		Assert.Equal(1, MeridiansDao.getMeridians(200).demandid);
		Assert.Equal(1, MeridiansDao.getCirculation(1).lv);
		Assert.Equal(2, GoodsDao.getGoodsByLid(109).dropType.Length);
		Assert.Equal(7, RoadsDao.getRoads(8, 1).rule);
		Assert.Equal(308, (int)TreasureDao.getTreasure(4, 11).getAbility(2)[1][0]);
		Assert.Equal(50, GearSuitDao.GetGearSuitByID(1).GetG1());
		Assert.Equal("127.0.0.1", ServerDao.getServer(1).ip);
		Assert.Equal(3, PaymentDao.getAllProducts().Count);

		Play.Do("call \"UI Root\" ImportAll");
		Assert.True(Play.Until(() => LastLog().Contains("All Done")));
		// A second import leaves every count unchanged, so it does not add duplicate rows.
		Assert.Equal(rows, Rows());
	}

	[Fact]
	public void ConfigValuesAreTrimmedReplacedAndReadAsTheirType()
	{
		Database();
		Assert.Equal("icons", ConfigDao.getStringValue("update_mojo"));
		// The padded key and value read back under the bare key as 42, so both are trimmed on
		// write.
		ConfigDao.setValue(" shopUpdate1 ", " 42 ");
		Assert.Equal(42, ConfigDao.getIntValue("shopUpdate1"));
		ConfigDao.setIntValue("shopUpdate1", 7);
		Assert.Equal(7, ConfigDao.getIntValue("shopUpdate1"));
		ConfigDao.setValue("it's", "not a number");
		Assert.Equal(0, ConfigDao.getIntValue("it's"));
		Assert.Equal("", ConfigDao.getValue("missing"));
		Assert.Equal(0, ConfigDao.getIntValue("missing"));
		ConfigDao.setBoolValue("flag", true);
		Assert.True(ConfigDao.getBoolValue("flag"));
		ConfigDao.setValue("flag", "True");
		// The text True does not read as true, so setBoolValue stores some other form.
		Assert.False(ConfigDao.getBoolValue("flag"));
	}

	[Fact]
	public void TheServerListKeepsOnlyRecordsOfFiveFieldsAndReplacesTheOldOnes()
	{
		Database();
		// Only the line with exactly five fields is kept; the four-field, empty and six-field
		// lines are dropped.
		ServerDao.initServer(new[] { "3,三服,127.0.0.1,4105", "", "2,二服,127.0.0.1,4104,1", "4,四服,127.0.0.1,4106,0,x" });
		Dictionary<int, Server> list = ServerDao.getServerList();
		Assert.Equal(new[] { 2 }, new List<int>(list.Keys));
		Assert.Equal(4104, list[2].port);
		// Server 1 from before is gone, and the lookup returns a record with id 0 rather than
		// null.
		Assert.Equal(0, ServerDao.getServer(1).id);
	}
}
