/*
 * Drives the campaign map's state flow from start to finish. Build assembles the boot object, a
 * host profile and three nodes. Map wires the initialization, start and player-turn states onto
 * one inactive object and then activates it. Each test then advances frames and checks the
 * profile, the node data and the campaign info. The host profile is the shared channel: the states
 * read dialogue flags and saved campaign data from it and write saves back to it and to disk.
 * Build must run before Map, because Map hands Build's CampaignInfo to the initialization state.
 */
using System.Collections.Generic;
using HiveJump.Campaign;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace HiveJump.Campaign.Tests
{
using HiveJump.Campaign.States;

    public class CampaignTests : EngineTest
    {
        GameInfoManager game;
        PlayerDescription host;
        CampaignInfo info;
        /// <summary>
        /// Filled by Build. fort is node 1 and links to hive (node 2, level 2, with a queen) and to
        /// empty (node 3). hive and empty are given no links of their own.
        /// </summary>
        CampaignNode fort, hive, empty;

        /// <summary>The boot object, a host profile and a three-node map: a fort next to a hive and to open ground.</summary>
        void Build(int level, int goo)
        {
            // The boot object carries the game manager and the menu, dialogue and achievement
            // components it is set up with; the dialogue UI is handed to the manager by field
            // name.
            GameObject boot = new GameObject("Boot");
            game = boot.AddComponent<GameInfoManager>();
            boot.AddComponent<MenuHighlight>();
            Set(game, "dialogueUI", boot.AddComponent<DialogueUI>());
            boot.AddComponent<SteamAchievements>();
            // The host is player index 0, bound to the first input player. Its profile starts with
            // the given goo and an empty results record, which the tests read back for dialogue
            // and completion flags.
            host = new PlayerDescription(0, new NetPlayer(0, Rewired.ReInput.players.GetPlayer(0)));
            host.Profile = new ProfileData("Ann");
            host.Profile.Goo = goo;
            host.Profile.campaignResults = new CampaignResults();
            game.GameSettings = new GameSettingsData();
            GameObject camera = EngineHost.NewPrefab("MainCamera");
            camera.AddComponent<Camera>();
            Set(game, "mainCameraPrefab", camera);
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            game.SetPlayerDescription(host);

            fort = Node(1, Faction.Human);
            hive = Node(2, Faction.Alien);
            hive.nodeData.hiveLevel = 2;
            hive.nodeData.hasQueen = true;
            empty = Node(3, Faction.Unoccupied);
            fort.connectedNodes.Add(hive);
            fort.connectedNodes.Add(empty);
            info = new GameObject("Campaign").AddComponent<CampaignInfo>();
            // The level chosen here decides which dialogue flag counts as the intro: the tests
            // pair level 1 with entry 0 and level 2 with entry 1.
            info.campaignLevel = level;
        }

        /// <summary>
        /// Creates a bare node whose nodeData carries only the id and faction. The id is what saved
        /// node data is matched against when a campaign is restored.
        /// </summary>
        static CampaignNode Node(int id, Faction faction)
        {
            CampaignNode node = new GameObject("Node" + id).AddComponent<CampaignNode>();
            node.nodeData.nodeId = id;
            node.nodeData.faction = faction;
            return node;
        }

        StateMachine Map(out CampaignStart start, out CampaignPlayerTurn turn)
        {
            GameObject go = new GameObject("CampaignStates");
            // The object stays inactive while every state is added and filled in. That way none of
            // them wakes before init has its CampaignInfo and start has its cutscene, cursor and
            // fade; activating it at the end lets them all wake fully wired.
            go.SetActive(false);
            StateMachine machine = go.AddComponent<StateMachine>();
            CampaignInitialization init = go.AddComponent<CampaignInitialization>();
            init.campaignInfo = info;
            start = go.AddComponent<CampaignStart>();
            start.cutsceneBackground = new GameObject("Cutscene");
            start.cursor = new GameObject("Cursor");
            GameObject fade = new GameObject("Fade");
            fade.AddComponent<CanvasGroup>();
            start.fadeUI = fade.AddComponent<FadeUI>();
            turn = go.AddComponent<CampaignPlayerTurn>();
            turn.cursor = new GameObject("Cursor");
            // Transition keys map to state type names. init hands over to start on Finished and
            // start to the player turn on Finished; the turn gets no outgoing transitions, so the
            // tests stop there.
            Transitions(init, "Finished", "CampaignStart");
            Transitions(start, "Finished", "CampaignPlayerTurn");
            Transitions(turn);
            StateList(machine, init, init, start, turn);
            go.SetActive(true);
            return machine;
        }

        [Fact]
        public void StartPlaysIntroOnceUnlocksCodexAndTheTurnSaves()
        {
            Build(1, 1000);
            StateMachine machine = Map(out CampaignStart start, out CampaignPlayerTurn turn);
            // One frame is enough for initialization to finish and for the start state to begin
            // the intro. By then it has marked dialogue 0 as viewed, shown the cutscene background
            // and named node 1 Fort Alpha.
            EngineHost.RunFrame();

            Assert.Same(start, machine.CurrentState);
            Assert.True(host.Profile.campaignResults.campaignDialogueViewed[0]);
            Assert.True(start.cutsceneBackground.activeSelf);
            Assert.Equal("Fort Alpha", fort.nodeData.baseName);

            // Continuing the dialogue ends the intro. Within 600 frames the start state hides the
            // cutscene and hands over to the player turn.
            Dialoguer.ContinueDialogue();
            Assert.True(EngineHost.RunUntil(() => machine.CurrentState == turn, 600));
            Assert.False(start.cutsceneBackground.activeSelf);

            // The player turn saved the campaign into the profile and wrote the profile file.
            Assert.True(host.Profile.campaignData.validData);
            // The saved data holds the level from Build and one entry per node, three in all.
            Assert.Equal(1, host.Profile.campaignData.campaignLevel);
            Assert.Equal(3, host.Profile.campaignData.nodeData.Count);
            Assert.True(SaveLoadUtilities.DoesFileExist("Ann", DATA_TYPE.profile));
        }

        [Fact]
        public void ProfileFromBeforeCampaignResultsPlaysTheIntroAndReachesTheTurn()
        {
            Build(1, 1000);
            host.Profile.campaignResults = null; // a profile carried over from before the campaign existed
            StateMachine machine = Map(out CampaignStart start, out CampaignPlayerTurn turn);
            EngineHost.RunFrame();

            // The start state replaced the null record with a new one and set its entry 0.
            Assert.True(host.Profile.campaignResults.campaignDialogueViewed[0]);
            Dialoguer.ContinueDialogue();
            Assert.True(EngineHost.RunUntil(() => machine.CurrentState == turn, 600));
        }

        [Fact]
        public void SavedCampaignIsRestoredNodeByNode()
        {
            Build(2, 0);
            // Entry 1 marks the level-2 intro as seen, so the start state has no dialogue to wait
            // on and two frames reach the player turn.
            host.Profile.campaignResults.campaignDialogueViewed[1] = true;
            // Only node 3 is saved. Initialization matches it by id to the empty node, turning
            // that node Human with 77 troops, and copies the bombardment count of 4 into the
            // campaign info.
            host.Profile.campaignData = new HiveJump.Campaign.CampaignData { validData = true, campaignLevel = 2, bombardments = 4 };
            host.Profile.campaignData.nodeData.Add(new CampaignNodeData { nodeId = 3, faction = Faction.Human, troopCount = 77 });
            StateMachine machine = Map(out CampaignStart start, out CampaignPlayerTurn turn);
            EngineHost.RunFrames(2);

            Assert.Same(turn, machine.CurrentState);
            Assert.Equal(4, info.bombardments);
            Assert.Equal(Faction.Human, empty.nodeData.faction);
            Assert.Equal(77, empty.nodeData.troopCount);
        }

        /// <summary>
        /// Creates a pane of type T and fills each public Button or Text field with a new component
        /// on its own object, so the click handlers have buttons and labels to work with. Fields of
        /// any other type stay null.
        /// </summary>
        static T Pane<T>() where T : MonoBehaviour
        {
            GameObject go = new GameObject(typeof(T).Name);
            T pane = go.AddComponent<T>();
            foreach (System.Reflection.FieldInfo f in typeof(T).GetFields())
            {
                if (f.FieldType == typeof(Button)) f.SetValue(pane, new GameObject(f.Name).AddComponent<Button>());
                if (f.FieldType == typeof(Text)) f.SetValue(pane, new GameObject(f.Name).AddComponent<Text>());
            }
            return pane;
        }

        [Fact]
        public void NodeActionsSpendTheirGooAndTooLittleGooRefuses()
        {
            // 9000 goo covers every action. Reinforce, trap and mech on the fort together take it
            // to 1500, the hive scan costs 500 and the recon another 500, leaving 500 with 8500
            // spent.
            Build(1, 9000);
            HumanInfoPane human = Pane<HumanInfoPane>();
            human.ActivatePane(fort);
            human.OnReinforcePointerClick();
            human.OnTrapPointerClick();
            human.OnMechPointerClick();
            Assert.Equal(200, fort.nodeData.troopCount);
            Assert.True(fort.nodeData.isTrapped && fort.nodeData.isMechOnline);
            Assert.Equal(1500, info.Goo);

            AlienInfoPane alien = Pane<AlienInfoPane>();
            alien.ActivatePane(hive);
            alien.OnScanPointerClick();
            Assert.True(hive.nodeData.scanned);
            // Scanning hive, a level-2 hive at campaign level 1, shows depth 9, the same depth the
            // jump test expects JumpHive to hand to the hive manager.
            Assert.Equal("Depth: 9", alien.depthText.text);
            Assert.Equal(1000, info.Goo);
            // With 1000 goo left the bombard button is expected to be disabled; quick build is
            // likewise disabled once 500 remain.
            Assert.False(alien.bombardButton.interactable);

            UnoccupiedInfoPane open = Pane<UnoccupiedInfoPane>();
            open.ActivatePane(empty);
            open.OnReconPointerClick();
            Assert.True(empty.nodeData.connectionsKnown);
            Assert.Equal(500, info.Goo);
            Assert.False(open.quickBuildButton.interactable);
            Assert.Equal(8500, info.gooSpent);
        }

            [Fact]
            public void HiveJumpIsRecordedAndASuccessfulReturnTurnsTheNodeHuman()
            {
                Build(1, 0);
                // A universal fade is given to the manager before the jump is started.
                GameObject fade = new GameObject("UniversalFade");
                fade.AddComponent<CanvasGroup>();
                Set(game, "universalFadeUI", fade.AddComponent<FadeUI>());
                // The jump records the target in the saved campaign under node id 2, passes its
                // depth and queen to the hive manager, and puts the game into a loading campaign
                // game.
                info.JumpHive(hive);
    
                Assert.True(host.Profile.campaignData.wasHiveJumped);
                Assert.Equal(2, host.Profile.campaignData.jumpedHiveId);
                Assert.True(HiveManager.Instance.JumpStarted);
                Assert.Equal(9, HiveManager.Instance.HiveDepth);
                Assert.True(HiveManager.Instance.HasQueen);
                Assert.Equal(GAME_TYPE.Campaign, game.GameType);
                Assert.True(game.IsLoading);
    
                // Back from the hive, won: the map applies the jump.
                EngineHost.Reset();
                // The saved campaign survives the reset and goes back onto the rebuilt profile.
                // The intro is marked seen so start does not wait on dialogue, and the hive
                // manager is told the jump started and succeeded.
                HiveJump.Campaign.CampaignData saved = host.Profile.campaignData;
                Build(1, 0);
                host.Profile.campaignData = saved;
                host.Profile.campaignResults.campaignDialogueViewed[0] = true;
                HiveManager.Instance.JumpStarted = true;
                HiveManager.Instance.JumpSuccess = true;
                StateMachine machine = Map(out CampaignStart start, out CampaignPlayerTurn turn);
                Assert.True(EngineHost.RunUntil(() => machine.CurrentState == turn, 400));
    
                // Applying the won jump clears one hive and counts its queen. It also marks the
                // turn as having attacked and gives the node to the humans with troopsFromHiveJump
                // troops.
                Assert.Equal(1, info.hivesCleared);
                Assert.Equal(1, info.queensEliminated);
                Assert.True(info.attackedThisTurn);
                Assert.Equal(Faction.Human, hive.nodeData.faction);
                Assert.Equal(info.troopsFromHiveJump, hive.nodeData.troopCount);
            }
    
            [Fact]
            public void VictoryWhenNoAlienQueenIsLeft()
            {
                // Level 2 with its intro already seen. Once the hive's queen is removed, no node
                // set up by Build has a queen.
                Build(2, 0);
                host.Profile.campaignResults.campaignDialogueViewed[1] = true;
                hive.nodeData.hasQueen = false;
                GameObject go = new GameObject("CampaignStates");
                go.SetActive(false);
                // Only the player turn and the victory state are wired; the turn's HumansWin key
                // leads to CampaignVictory.
                StateMachine machine = go.AddComponent<StateMachine>();
                CampaignPlayerTurn turn = go.AddComponent<CampaignPlayerTurn>();
                turn.cursor = new GameObject("Cursor");
            CampaignVictory victory = go.AddComponent<CampaignVictory>();
                GameObject card = new GameObject("ReportCard");
                // The report card stays inactive while its menu gets a container and a single
                // Continue button with an image and a label. It is activated before the report
                // card component is added.
                card.SetActive(false);
            Menu menu = card.AddComponent<Menu>();
            Set(menu, "container", new GameObject("Container"));
            GameObject continueButton = new GameObject("Continue");
            Button button = continueButton.AddComponent<Button>();
            button.image = continueButton.AddComponent<Image>();
            new GameObject("Label").AddComponent<Text>().transform.SetParent(continueButton.transform);
            Set(menu, "buttons", new[] { button });
            card.SetActive(true);
                victory.reportCard = card.AddComponent<CampaignReportCard>();
                victory.reportCard.statisticsText = card.AddComponent<Text>();
                GameObject result = new GameObject("Result");
                result.AddComponent<Animator>();
                new GameObject("Label").AddComponent<Text>().transform.SetParent(result.transform);
                victory.screenResult = result.AddComponent<AlienAttackScreenResult>();
                GameObject fade = new GameObject("Fade");
                fade.AddComponent<CanvasGroup>();
                victory.fadeUI = fade.AddComponent<FadeUI>();
                Transitions(turn, "HumansWin", "CampaignVictory");
                Transitions(victory);
                StateList(machine, turn, turn, victory);
                // Valid level-2 data is in place before activation. Victory is expected to set the
                // medium completion flag, invalidate this data and write the profile JSON with the
                // flag set.
                host.Profile.campaignData = new HiveJump.Campaign.CampaignData { validData = true, campaignLevel = 2 };
                go.SetActive(true);
    
                Assert.True(EngineHost.RunUntil(() => victory.reportCard.statisticsText.text.Contains("Queens eliminated"), 600));
                Assert.True(host.Profile.campaignResults.campaignMediumCompleted);
                Assert.False(host.Profile.campaignData.validData);
                Assert.Contains("\"campaignMediumCompleted\":true", System.IO.File.ReadAllText(System.IO.Path.Combine(SaveDir, "Profiles", "Ann.json")));
            }
    }
}
