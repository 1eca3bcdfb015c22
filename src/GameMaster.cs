/*
 * Main game screen controller. Awake caches the panels, starts the battle in the background and
 * queues StoryMode. Start calls Init, which subscribes GameMasterListener to the "GameMaster"
 * messenger channel and schedules timers. Other code posts MasterResponse values through
 * BorcastGameMaster. The listener queues each value unless an equal one is already waiting, and
 * MasterZooKeeper, run every 2.5 seconds, takes them off one at a time. Navigator opens the panel
 * matching the clicked button's name, with level or pet checks on some.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameMaster : MonoBehaviour
{
    public enum  MasterResponse { NetWorkError, RefreshDashBoard, NewStep, CheckGameLevel,OfflineBattle,StoryMode};

    private DashBoard _DashBoard;
    
    private GameObject _BattlePanel;
    private GameObject _MainPanel;
    /// <summary>
    /// Holds boxed MasterResponse values. The listener skips duplicates, but Awake and the NewStep
    /// case enqueue directly.
    /// </summary>
    private Queue Messages = new Queue();

    /// <summary>
    /// Stays 0 until the first CheckLevelUp stores the current level as the baseline for later
    /// comparisons.
    /// </summary>
    private int _Level = 0;

    private void Awake()
    {
        ApplicationInit.Init();
        ApplicationInit.uiRoot = gameObject;
        
        _DashBoard = transform.Find("ui/DashBoard").GetComponent<DashBoard>();

        _BattlePanel = transform.Find("BattlePanel").gameObject;

        _MainPanel = transform.Find("Main").gameObject;

    
        _BattlePanel.GetComponent<BattleField>().RunInBackground();
        Messages.Enqueue(MasterResponse.StoryMode);
    }

    public void Navigator(GameObject bt)
    {

        // The click sound plays for every button, including ones that then only show a toast.
        AudioCentre.INSTANCE.PlayFX("fx_11");

        switch (bt.name)
        {
            case "Nav1":
                _BattlePanel.GetComponent<BattleField>().RunInBackground();
                break;
            case "Nav2":
                 _BattlePanel.GetComponent<BattleField>().RunInFront();
                 break;
            case "Nav4":
                // Below level 10 a toast appears instead of the arena; Nav7 applies the same check
                // at level 5.
                if (Swordman.Instance.GetLevel() < 10)
                {
                    TelsavanToast.MakeToast("10级以后开放", gameObject);
                    return;
                }
                    Arena.CallArena(gameObject);
                
                break;
            case "Nav3":
                UILoader.load("Prefab/Equipment",gameObject);
                break;
            case "Nav5": 
                Skills.CallSkillConfig(gameObject);
                break;
            case "Nav6":
                // The pet house opens only when the first pet list entry is above 0.
                if (Swordman.Instance.Pets.petList[0] > 0)
                {
                    PetHouse.CallPetHosue(gameObject);
                }else
                {
                    TelsavanToast.MakeToast(TextResource.Instance.Text("pet.cannt.use"),gameObject,2);
                }
                break;
            case "Nav7":
                if (Swordman.Instance.GetLevel() < 5)
                {
                    TelsavanToast.MakeToast("5级以后开放", gameObject);
                    return;
                }
                UILoader.load("Prefab/Meridians", gameObject);
                break;
            case "Nav8":
                UILoader.load("Prefab/MailBox", gameObject);
                break;
            case "Nav9":
                Payment.MakePayment(gameObject);
                break;
            case "Nav10":
                SwordmanTips.SimpleTip(gameObject,"尚未开放，敬请期待。");
                break;
            case "Nav11":
                Alchemy.CallAlchemy(gameObject);
                break;
            case "Nav12":
                Shop.MakeShop(gameObject, 2);
                break;
            case "Nav13":
                UILoader.load("Prefab/TreasureSelect",gameObject);
                break;
            case "Nav14":
                UILoader.load("Prefab/GodRoad",gameObject);
                break;
            default:
                break;
        }

    }

    public void SwordmanSystemError(string errorMsg)
    {
        UITips.SimpleTips("Error", errorMsg, 300);
    }

    /// <summary>
    /// Updates the DashBoard
    /// </summary>
    public void UpdateDashBoard()
    {
        _DashBoard.RefreshDashBoard();
        // The mail mark on Nav8 tracks MailCount: shown above 0, hidden otherwise.
        if (Swordman.Instance.MailCount > 0)
        {
            transform.Find("Main/Left/Nav8/Mark").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Main/Left/Nav8/Mark").gameObject.SetActive(false);
        }
    }

    public void TobeContinue()
    { 
        UITips.SimpleTips("Info.", "To Be Contine...",200);
    }


    private void Start()
    {
        UserInfo.setName(Swordman.Instance.ScreemName);
        Init();
    }

    private void Init()
    {
        _MainPanel.transform.FindChild("player").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("character/char" + Swordman.Instance.School);

        _MainPanel.transform.FindChild("player/shadow").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("character/char" + Swordman.Instance.School);
        Messenger.AddListener<GameMaster.MasterResponse>("GameMaster",GameMasterListener);

        // The queue is first read after 1 s and then every 2.5 s. CheckLevelUp runs once at 5 s,
        // the offline battle request goes out at 1 s, and resources refresh every 120 s. These
        // calls are by name, so the strings must match the method names.
        InvokeRepeating("MasterZooKeeper", 1.0f, 2.5f);
        Invoke("CheckLevelUp", 5.0f);
        Invoke("GetFasterBattleForInit", 1.0f);

        InvokeRepeating("UpdatePlayerInfo", 120, 120);
        transform.Find("BattlePanel").gameObject.SetActive(true);
    }

    public void GameMasterListener(GameMaster.MasterResponse arg)
    {
        // Queue.Contains compares with Equals, so a boxed enum matches an equal value already
        // queued.
        if (!Messages.Contains(arg))
        {
            Messages.Enqueue(arg);
        }
    }

    public static void BorcastGameMaster(GameMaster.MasterResponse resp)
    {
        // Messages are dropped until Init has subscribed the listener.
        if (Messenger.IsListenerExist("GameMaster"))
        {
            Messenger.Broadcast<GameMaster.MasterResponse>("GameMaster", resp);
        }
    }

    private void UpdatePlayerInfo()
    {
        TelsavanSocket.SendMessageSilently(SwordmanCommand.GetResouceInfo());
    }

    private void MasterZooKeeper()
    {
        GameMaster.MasterResponse mre;
        
        if (Messages.Count > 0)
        {
            mre = (GameMaster.MasterResponse)Messages.Dequeue();
        }
        else
        {
            return;
        }

        switch (mre)
        {
            case GameMaster.MasterResponse.RefreshDashBoard:
                UpdateDashBoard();
                // RefreshDashBoard and NetWorkError call straight back in, so the next queued
                // message runs in the same tick. The other cases wait for the next 2.5 s tick.
                MasterZooKeeper();
                break;
            case GameMaster.MasterResponse.NetWorkError:
                TelsavanToast.MakeToast("Network Error.",gameObject);
                // Sends the game-server login again quietly after showing the toast.
                TelsavanSocket.SendMessageSilently(SwordmanCommand.UserLoginServer());
                MasterZooKeeper();
                break;
            case GameMaster.MasterResponse.CheckGameLevel:
                CheckLevelUp();
                break;
            case GameMaster.MasterResponse.OfflineBattle:

                AutoLevelUp.Show(Swordman.Instance.OfflineReward, gameObject);
                // Cleared after display so the same reward is not shown twice.
                Swordman.Instance.OfflineReward = null;
                break;
            case GameMaster.MasterResponse.NewStep:
                GameObject gs = UILoader.load("Prefab/StageBreak", NGUITools.GetRoot(gameObject));
                // The StageBreak panel is removed after 5 seconds, and StoryMode is queued so a
                // later tick checks for a new story step.
                Destroy(gs, 5);
                Messages.Enqueue(GameMaster.MasterResponse.StoryMode);
                break;
            case GameMaster.MasterResponse.StoryMode:
                // A story scene plays only when the stored step is behind the player's step.
                // Stored 3 with Step "4" shows the scene and stores 4, so it is not replayed.
                if(UserInfo.GetStoryStep() < StringUtils.GetIntValue(Swordman.Instance.Step))
                {
                    SwordmanStory.CallStoryScene(gameObject);

                    UserInfo.SetStoryStep(StringUtils.GetIntValue(Swordman.Instance.Step));
                }
                break;
            default:
                break;
        }
    }

    private void GetFasterBattleForInit()
    {
        TelsavanSocket.SendMessageSilently(SwordmanCommand.OfflineBattle(0));
    }

    private void CheckLevelUp()
    {
        int lv = Swordman.Instance.GetLevel();
        // The first call only records the level: _Level 0 and lv 7 set _Level to 7 with no popup.
        // A later lv 9 shows the popup for 7 to 9 and stores 9.
        if (_Level < 1)
        {
            _Level = lv;
        }
        else
        {
            if(lv > _Level)
            {
                GameLevelUp.ShowGameLevelUp(_Level,lv,gameObject);
                _Level = lv;
            }
        }

        // Skills are reset on every call, whether or not the level changed.
        Swordman.Instance.Skills.Reset(Swordman.Instance.GetLvScore(), Swordman.Instance.GetVIP(), Swordman.Instance.GetSchool());
    }
}
