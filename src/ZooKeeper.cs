/*
 * Imports game data tables from text files into the database, one row per short timer tick so the
 * on-screen log keeps updating. Action reads a file, usually clears the matching table, queues its
 * non-blank lines in the shared queue q and starts a repeating import method chosen by name. That
 * method dequeues one row per tick and stores it; once the queue is empty it clears isWorking and
 * cancels itself. The isWorking flag keeps a second table from starting while q still holds rows.
 * ImportAll walks dataMojo once per second, calling Action only after the previous import
 * finishes, while MakeAction imports the single table named by a clicked object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.IO;
using System.Text;

//游戏启动入口
public class ZooKeeper : MonoBehaviour {
    /// <summary>
    /// On-screen log list, found in Awake as the child object named Log; every progress line from
    /// log is appended to it.
    /// </summary>
    private UITextList _Log;

    /// <summary>
    /// Order in which ImportAll imports each table, one per second while idle.
    /// </summary>
    private string[] dataMojo = new string[] { "Config", "Stage", "Gear", "Skill", "Meridians", "Goods", "GearSuit", "Roads", "Treasure" };

    /// <summary>
    /// Set while an import's rows are being drained from q. Action and ImportAllMojo both return
    /// early while it is true, and each import method clears it once q is empty.
    /// </summary>
    private bool isWorking = false;

    /// <summary>
    /// Rows of the current table, filled by Action and emptied one per tick by the running import
    /// method. It is non-generic, so each row comes back as an object and is turned into a string
    /// with ToString.
    /// </summary>
    private Queue q = new Queue();

    /// <summary>
    /// Index into dataMojo of the next table ImportAll will import.
    /// </summary>
    private int step = 0;


    static Dictionary<string, int> fk;

    /// <summary>
    /// Initialises the application and caches the log list, which Start's Ready message relies on.
    /// </summary>
    void Awake() {
        ApplicationInit.Init();
        this._Log = this.gameObject.transform.Find("Log").GetComponent<UITextList>();
    }

    void log(string s) {
        _Log.Add(s);
    }

    public void ImportAll() {
        InvokeRepeating("ImportAllMojo", 0f, 1f);
    }

    private void ImportAllMojo() {
        // Each tick waits until the previous table has drained its queue.
        if (isWorking) {
            return;
        }
        // After the last table the step resets so ImportAll can run again.
        if (step == dataMojo.Length) {
            step = 0;
            log("\nAll Done. ^_^# \n\n\n");
            CancelInvoke("ImportAllMojo");
            return;
        }
        // Action does not report whether it started; if it throws, step is not advanced and the
        // same table is tried again on the next tick. For example, with step at 8 Treasure is
        // imported and step becomes 9, equal to dataMojo.Length, so the next idle tick ends the
        // run.
        Action(dataMojo[step]);
        step++;
    }

    public void MakeAction(GameObject o) {
        // The clicked object's name is used as the table name, so it must match one of Action's
        // cases exactly, such as Gear.
        Action(o.name);
    }

    private string[] getFile(string filename) {
        // Data files live in a data folder beside the Assets folder, read as UTF-8 lines.
        return File.ReadAllLines(Application.dataPath + "/../data/" + filename, Encoding.UTF8);
    }

    public void Action(string o) {
        if (isWorking) {
            return;
        }
        // Actionname must match an import method's name exactly, because InvokeRepeating finds the
        // method by string; Meridians maps to ImportMerdian.
        String Actionname = String.Empty;
        string[] lines = null;
        // Each case empties its table before reimport; Treasure also creates its table first, in
        // case it is missing.
        switch (o) {
            // Config clears no table; ImportConfig runs its rows as statements.
            case "Config":
                lines = getFile("config.txt");
                Actionname = "ImportConfig";
                break;
            case "Stage":
                lines = getFile("stage.txt");
                StageDao.CleanTable();
                Actionname = "ImportStage";
                break;

            case "Gear":
                lines = getFile("gear.txt");
                GearDao.CleanTable();
                Actionname = "ImportGear";
                break;
            case "Skill":
                lines = getFile("skill.txt");
                SkillDao.CleanTable();
                Actionname = "ImportSkill";
                break;
            case "Meridians":
                lines = getFile("meridians.txt");
                MeridiansDao.CleanTable();
                Actionname = "ImportMerdian";
                break;
            case "Goods":
                lines = getFile("goods.txt");
                GoodsDao.CleanTable();
                Actionname = "ImportGoods";
                break;
            case "GearSuit":
                lines = getFile("suit.txt");
                GearSuitDao.CleanTable();
                Actionname = "ImportGearSuit";
                break;
            case "Roads":
                lines = getFile("roads.txt");
                RoadsDao.CleanTable();
                Actionname = "ImportRoads";
                break;
            case "Treasure":
                lines = getFile("treasure.txt");
                TreasureDao.CreateTable();
                TreasureDao.CleanTable();
                Actionname = "ImportTreasure";
                break;
            default:
                break;

        }
        // An unknown name leaves lines null and throws here. A file or table that fails above
        // throws too; isWorking is set only after, so later imports still run.
        log("start to import " + o + " datas. @" + lines.Length);
        isWorking = true;
        // A file holding only blank lines still starts the repeating call. Because q stays empty,
        // the first tick clears isWorking and cancels it.
        if (lines.Length > 0) {
            foreach (string s in lines) {
                // Blank lines are dropped before queuing.
                if (string.IsNullOrEmpty(s)) {
                    continue;
                }
                q.Enqueue(s);
            }
            // Rows are imported one every 15 milliseconds so the log and frame keep updating; the
            // import method clears isWorking when the queue is empty.
            InvokeRepeating(Actionname, 0f, 0.015f);
        } else {
            isWorking = false;
        }
    }

    public void ImportConfig() {
        // Each tick takes one row, and the tick that finds q empty ends the import instead, so a
        // table of N rows needs N+1 ticks about 15 ms apart.
        if (q.Count > 0) {
            string row = q.Dequeue().ToString();
            if (string.IsNullOrEmpty(row)) {
                return;
            }
            // A helper is fetched and finished for each row, so each statement runs on its own.
            DBHelper dbh = DBManager.getDBHelper();
            // Each config row is run as a raw database statement.
            dbh.Excute(row);
            dbh.Finish();
            log("added Config : " + row);
        } else {
            isWorking = false;
            CancelInvoke("ImportConfig");

            LoggerHelper.Log("Config Data Has Been Imported.");

        }
    }

    public void ImportSkill() {
        if (q.Count > 0) {
            string row = q.Dequeue().ToString();
            if (string.IsNullOrEmpty(row)) {
                return;
            }
            Skill skill = JsonMapper.ToObject<Skill>(row);
            // Reserialising the parsed Skill stores only the fields the Skill type maps, written
            // in LitJson's form, rather than the raw file text.
            String json = JsonMapper.ToJson(skill);
            SkillDao.AddEncodedRecord(skill.id, json);
            log("added Skill : " + skill.id + " | " + skill.name);
        } else {
            isWorking = false;
            CancelInvoke("ImportSkill");
            LoggerHelper.Log("Skill Data Has Been Imported.");


        }
    }

    public void ImportGoods() {
        if (q.Count > 0) {
            string row = q.Dequeue().ToString();
            if (string.IsNullOrEmpty(row)) {
                return;
            }
            Goods goods = JsonMapper.ToObject<Goods>(row);
            // Unlike Skill, Goods hands the whole object to the DAO rather than an id and JSON
            // text.
            GoodsDao.AddEncodedRecord(goods);
            log("added Goods : " + goods.lid + " | " + goods.id);
        } else {
            isWorking = false;
            CancelInvoke("ImportGoods");
            LoggerHelper.Log("Goods Data Has Been Imported.");


        }
    }

    public void ImportRoads() {
        if (q.Count > 0) {
            string row = q.Dequeue().ToString();
            if (string.IsNullOrEmpty(row)) {
                return;
            }
            // Roads rows stay untyped JsonData, so no class shapes them; the log line reads the
            // main, sub and name keys.
            JsonData road = JsonMapper.ToObject(row);
            RoadsDao.AddEncodedRecord(road);
            log("added Roads : " + road["main"].ToString() + " | " + road["sub"].ToString() + " | " + road["name"].ToString());
        } else {
            isWorking = false;
            CancelInvoke("ImportRoads");
            LoggerHelper.Log("Roads Data Has Been Imported.");

        }
    }

    public void ImportTreasure() {
        if (q.Count > 0) {
            string row = q.Dequeue().ToString();
            if (string.IsNullOrEmpty(row)) {
                return;
            }
            // Treasure rows are stored as parsed JsonData as well; the log reads name and lvName.
            JsonData treasure = JsonMapper.ToObject(row);
            TreasureDao.AddEncodedRecord(treasure);
            log("added Treasure : " + treasure["name"].ToString() + " | " + treasure["lvName"].ToString());
        } else {
            isWorking = false;
            CancelInvoke("ImportTreasure");
            LoggerHelper.Log("Treasure Data Has Been Imported.");

        }
    }

    public void ImportGear() {
        if (q.Count > 0) {
            string row = q.Dequeue().ToString();
            if (string.IsNullOrEmpty(row)) {
                return;
            }
            // A malformed row is logged and skipped; without the catch the exception would stop
            // only this tick, but rows in the other methods have no such guard.
            try {
                GearTemplate gear = JsonMapper.ToObject<GearTemplate>(row);
                String json = JsonMapper.ToJson(gear);
                // Gear records are keyed by gear_id, the value GearDao.GetGearTemplateByID looks
                // up when stage drops are checked.
                GearDao.AddEncodedRecord(gear.gear_id, json);
                log("added gear : " + gear.gear_id + " | " + gear.name);
            } catch (Exception ex) {
                Debug.Log(ex.Message);
                Debug.Log(row);
            }
        } else {
            isWorking = false;
            CancelInvoke("ImportGear");
            LoggerHelper.Log("Gear Data Has Been Imported.");
        }
    }

    public void ImportGearSuit() {
        if (q.Count > 0) {
            string json = q.Dequeue().ToString();
            // The catch logs the exception message and the raw row, and the next tick moves on to
            // the following row.
            try {
                if (string.IsNullOrEmpty(json)) {
                    return;
                }
                GearSuit suit = JsonMapper.ToObject<GearSuit>(json);
                GearSuitDao.AddEncodedRecord(suit.id, JsonMapper.ToJson(suit));
                log("Gear Suit " + suit.id + " : " + suit.name + " imported.");
            } catch (Exception e) {
                LoggerHelper.Log(e.Message);
                LoggerHelper.Log("Error: " + json);
            }
        } else {
            isWorking = false;
            CancelInvoke("ImportGearSuit");
            LoggerHelper.Log("GearSuit Data Has Been Imported.");

        }
    }

    public void ImportStage() {
        if (q.Count > 0) {
            string json = q.Dequeue().ToString();
            try {
                if (string.IsNullOrEmpty(json)) {
                    return;
                }
                Stage stage = JsonMapper.ToObject<Stage>(json);
                // The stage is stored before its drops are checked, so a missing gear id only
                // produces a warning and the stage stays imported.
                StageDao.AddEncodedRecord(stage.cid, JsonMapper.ToJson(stage));

                // 确认一下掉落的System 是不是存在
                foreach (int x in stage.dropType) {
                    // A drop id of 0 is skipped. Other ids are looked up in the gear table as it
                    // stands now; in ImportAll order Stage runs before Gear, so the check sees
                    // gear rows from an earlier import.
                    if (x == 0) {
                        continue;
                    }
                    GearTemplate gt = GearDao.GetGearTemplateByID(x);
                    if (gt == null) {
                        // The warning names the stage cid and the drop id and goes to both the
                        // on-screen log and LoggerHelper.
                        String s = "在Stage  " + stage.cid + "掉落 ID: " + x + "在装备库中不存在";
                        log(s);
                        LoggerHelper.Log(s);
                    }
                }

                // Warns when the stage needs more enemies than its enemy list holds.
                if (stage.enemy.Count < stage.quantity) {
                    log("出战怪物数量大于预设怪物库数量");
                }
                log("Stage " + stage.cid + " : " + stage.name + " imported.");
            } catch (Exception e) {
                LoggerHelper.Log(e.Message);
                LoggerHelper.Log("Error: " + json);
            }
        } else {
            isWorking = false;
            CancelInvoke("ImportStage");
            LoggerHelper.Log("Stage Data Has Been Imported.");

        }
    }

    public void ImportMerdian() {
        if (q.Count > 0) {
            string row = q.Dequeue().ToString();
            if (string.IsNullOrEmpty(row)) {
                return;
            }
            Meridians meridian = JsonMapper.ToObject<Meridians>(row);
            // Meridians are keyed by id and stored as reserialised JSON, the same way as Skill.
            MeridiansDao.AddEncodedRecord(meridian.id, JsonMapper.ToJson(meridian));
            log("added gear : " + meridian.id + " | " + meridian.name);
        } else {
            isWorking = false;
            CancelInvoke("ImportMerdian");
            LoggerHelper.Log("Merdian Data Has Been Imported.");


        }
    }

    // Use this for initialization
    void Start() {
        // First line in the on-screen log, written after Awake has found the log list.
        log("Ready!");
    }

}
