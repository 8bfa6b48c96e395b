/*
 * Carries the game's network messages between peers in a lobby or a running match, writing each
 * one into a dp.Buffer and dispatching the ones that arrive. Each message starts with a NetMsgType
 * byte, and most then carry a player slot id. read() is the single entry point for incoming
 * buffers: it takes the type byte and hands the rest to a matching Read method. Most readers first
 * check that the sender owns the slot named in the message. The static PlayerLoadedHive flags are
 * shared by the hive-loading handshake: they are cleared when the server orders the scene load,
 * set as each slot reports in, and checked before the match is started or stalled slots are
 * dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using dp = global::draterex;
using haxe = global::haxe;
using Object = UnityEngine.Object;

public class NetMsg
{
    /// <summary>
    /// Subtype byte written right after NetMsgType.AsyncAction. The Send helpers below write these
    /// values as literal bytes, so the numbers here and in those helpers must stay in step.
    /// </summary>
    private enum AsyncAction
    {
        LevelExit = 0,
        RelicEntry = 1,
        RelicExit = 2,
        TreasureChest = 3,
        NukeActivation = 4,
        BossDeath = 5,
        CompleteLevel = 6,
        TakeBackpack = 7
    }

    /// <summary>
    /// When set, ReadLoadoutInfo throws away every incoming loadout message before reading any of
    /// it.
    /// </summary>
    public static bool BlockLodaoutInfo;

    /// <summary>
    /// Action byte for SendInterfaceType; ReadInterfaceType turns it into
    /// EventTrigger.OnUpdateSelected.
    /// </summary>
    public const int InterfaceEnter = 1;

    /// <summary>
    /// Action byte for SendInterfaceType; ReadInterfaceType turns it into EventTrigger.OnSubmit.
    /// </summary>
    public const int InterfaceClick = 2;

    /// <summary>
    /// One flag per slot (four slots), set once that slot has reported the Hive scene as loaded.
    /// </summary>
    private static bool[] PlayerLoadedHive = new bool[4];

    public static void WriteMsgType(dp.Buffer b, NetMsgType t)
    {
        b.writeByteUnsigned((int)t);
    }

    /// <summary>
    /// The id goes out as one unsigned byte, so only values 0 to 255 survive the trip; the game
    /// uses slots 0 to 3.
    /// </summary>
    public static void WritePlayerId(dp.Buffer b, int id)
    {
        b.writeByteUnsigned(id);
    }

    private static int readPlayerId(dp.Buffer b)
    {
        return b.readByteUnsigned();
    }

    /// <summary>
    /// Each component is scaled by 100 and truncated to an int, so precision is 0.01. For example,
    /// x = 1.237 is sent as 123 and read back as 1.23.
    /// </summary>
    private static void WriteVector(dp.Buffer b, Vector3 vec)
    {
        b.writeIntSigned((int)(vec.x * 100f));
        b.writeIntSigned((int)(vec.y * 100f));
        b.writeIntSigned((int)(vec.z * 100f));
    }

    private static Vector3 ReadVector(dp.Buffer b)
    {
        return new Vector3((float)b.readIntSigned() / 100f, (float)b.readIntSigned() / 100f, (float)b.readIntSigned() / 100f);
    }

    /// <summary>
    /// Sent as an unsigned int, 1 for true and 0 for false. ReadBool treats only 1 as true, so the
    /// pair must be used together and not mixed with writeBool/readBool.
    /// </summary>
    private static void WriteBool(dp.Buffer b, bool value)
    {
        b.writeIntUnsigned(Convert.ToInt32(value));
    }

    private static bool ReadBool(dp.Buffer b)
    {
        return b.readIntUnsigned() == 1;
    }

    /// <summary>
    /// Layout: type byte, player id byte, hasMouse bool, device GUID string. ReadInputType reads in
    /// this same order.
    /// </summary>
    public static void WriteInputType(dp.Buffer b, NetPlayer p)
    {
        WriteMsgType(b, NetMsgType.InputType);
        WritePlayerId(b, p.index);
        b.writeBool(p.hasMouse);
        b.writeString(p.deviceGUID);
    }

    private static void ReadInputType(int src, dp.Buffer buf, int size)
    {
        int playerId = readPlayerId(buf);
        // Ids of 4 or more are dropped before they are used to index NetPlayer.Players.
        if (playerId >= 4)
        {
            return;
        }
        // Accepted only if the sender is the slot itself or shares its UID, so one peer can speak
        // for any of the slots it runs.
        if (playerId != src && dp.Slot.getUID(playerId) != dp.Slot.getUID(src))
        {
            return;
        }
        NetPlayer netPlayer = NetPlayer.Players[playerId];
        bool hasMouse = buf.readBool();
        Debug.Log("Setting P" + playerId + ".hasMouse = " + hasMouse);
        if (hasMouse)
        {
            netPlayer.hasMouse = true;
            netPlayer.joystick = null;
        }
        else
        {
            // On switching to a controller, the first joystick of Sources[0] is taken if there is
            // one. Otherwise the player's current joystick is left as it was.
            netPlayer.hasMouse = false;
            if (NetPlayer.Sources[0].controllers.joystickCount > 0)
            {
                netPlayer.joystick = NetPlayer.Sources[0].controllers.Joysticks[0];
            }
        }
        // The GUID is read in both branches because it always follows the bool in the message.
        netPlayer.deviceGUID = buf.readString();
    }

    /// <summary>
    /// Replays a UI event on the peers. The object is named by its LevelSerializer id, and action
    /// is InterfaceEnter or InterfaceClick.
    /// </summary>
    public static void SendInterfaceType(NetPlayer p, string id, int action)
    {
        dp.Buffer buffer = new dp.Buffer(64);
        WriteMsgType(buffer, NetMsgType.InterfaceType);
        WritePlayerId(buffer, p.index);
        buffer.writeString(id);
        buffer.writeByteUnsigned(action);
        Send(buffer);
    }

    public static void ReadInterfaceType(int src, dp.Buffer buf, int size)
    {
        // While an online game is in the Loadout scene, interface events are taken only from local
        // slots, so remote players cannot drive this machine's loadout menus.
        if (dp.Status.isOnline && SceneManager.GetActiveScene().name == "Loadout" && !dp.Slot.isLocal(src))
        {
            return;
        }
        int playerId = readPlayerId(buf);
        if (playerId != src && dp.Slot.getUID(playerId) != dp.Slot.getUID(src))
        {
            return;
        }
        string id = buf.readString();
        ObjectIdentifier @object = FiniteSingleton<LevelSerializer>.Instance.GetObject(id);
        // Unknown ids and objects without an EventTrigger are ignored without a warning.
        if (!(@object != null))
        {
            return;
        }
        EventTrigger component = @object.GetComponent<EventTrigger>();
        if (!(component != null))
        {
            return;
        }
        // Action bytes other than 1 and 2 do nothing.
        switch (buf.readByteUnsigned())
        {
            case 1:
                component.OnUpdateSelected(null);
                break;
            case 2:
                component.OnSubmit(null);
                break;
        }
    }

    public static void SendPauseExit(NetPlayer p)
    {
        dp.Buffer b = new dp.Buffer(32);
        b.writeMsgType(NetMsgType.PauseExit);
        WritePlayerId(b, p.index);
        Send(b);
    }

    /// <summary>
    /// Closes the pause menu for the sending player by calling TogglePauseMenu with false.
    /// </summary>
    private static void ReadPauseExit(int src, dp.Buffer buf, int size)
    {
        int playerId = readPlayerId(buf);
        if (playerId == src || dp.Slot.getUID(playerId) == dp.Slot.getUID(src))
        {
            PlayerDescription playerDescriptionByPlayerNumber = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(playerId);
            HiveManager.Instance.GameUI.TogglePauseMenu(playerDescriptionByPlayerNumber, false);
        }
    }

    /// <summary>
    /// Layout: type byte, player id byte, then the slot to kick as an int. SyncKick passes that int
    /// to ProcessKickPlayer.
    /// </summary>
    public static void WriteSyncKick(dp.Buffer b, NetPlayer p, int slotToKick)
    {
        b.writeMsgType(NetMsgType.SyncKick);
        WritePlayerId(b, p.index);
        b.writeInt(slotToKick);
    }

    private static void SyncKick(int src, dp.Buffer buf, int size)
    {
        int playerId = readPlayerId(buf);
        if (playerId == src || dp.Slot.getUID(playerId) == dp.Slot.getUID(src))
        {
            PauseUIController.Instance.ProcessKickPlayer(buf.readInt());
        }
    }

    /// <summary>
    /// The leading id byte is the player's input device index, used for the ownership check. The
    /// int that follows is the player number whose character is acted on.
    /// </summary>
    public static void SendStuck(PlayerDescription desc)
    {
        dp.Buffer b = new dp.Buffer(32);
        b.writeMsgType(NetMsgType.PlayerStuck);
        WritePlayerId(b, desc.InputDevice.index);
        b.writeInt(desc.playerNumber);
        Send(b);
    }

    private static void ReadStuck(int src, dp.Buffer buf, int size)
    {
        int playerId = readPlayerId(buf);
        if (playerId != src && dp.Slot.getUID(playerId) != dp.Slot.getUID(src))
        {
            return;
        }
        // The character moved is the one named by the int, and it is placed at the level's start
        // point.
        PlayerDescription playerDescriptionByPlayerNumber = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(buf.readInt());
        playerDescriptionByPlayerNumber.Player.transform.position = HiveManager.Instance.LevelSharedData.startPoint.transform.position;
    }

    public static void SendSuicide(PlayerDescription desc)
    {
        dp.Buffer b = new dp.Buffer(32);
        b.writeMsgType(NetMsgType.PlayerSuicide);
        WritePlayerId(b, desc.InputDevice.index);
        b.writeInt(desc.playerNumber);
        Send(b);
    }

    private static void ReadSuicide(int src, dp.Buffer buf, int size)
    {
        int playerId = readPlayerId(buf);
        if (playerId != src && dp.Slot.getUID(playerId) != dp.Slot.getUID(src))
        {
            return;
        }
        // The player is killed through its Health component first and then moved to the level's
        // start point.
        PlayerDescription playerDescriptionByPlayerNumber = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(buf.readInt());
        playerDescriptionByPlayerNumber.PlayerSharedData.Health.Kill();
        playerDescriptionByPlayerNumber.Player.transform.position = HiveManager.Instance.LevelSharedData.startPoint.transform.position;
    }

    /// <summary>
    /// Sends one small message for each local slot, so a peer that runs several slots reports each
    /// of them.
    /// </summary>
    public static void SendLevelInitialized()
    {
        for (int i = 0; i < 4; i++)
        {
            if (dp.Slot.isLocal(i))
            {
                dp.Buffer b = new dp.Buffer(8);
                b.writeMsgType(NetMsgType.LevelInitialized);
                WritePlayerId(b, i);
                Send(b);
            }
        }
    }

    private static void SyncLevelInitialized(int src, dp.Buffer buf, int size)
    {
        int playerId = readPlayerId(buf);
        if (playerId == src || dp.Slot.getUID(playerId) == dp.Slot.getUID(src))
        {
            HiveManager.Instance.HiveInitialized(playerId);
        }
    }

    public static void WriteLoadoutGameDescription()
    {
    }

    /// <summary>
    /// One routine both reads and writes the loadout fields, so the order is always the same:
    /// profile object, hasMouse, device GUID, Ready. Add any new field in both branches at the same
    /// place.
    /// </summary>
    private static void HandleLoadoutInfo(dp.Buffer buf, PlayerDescription desc, bool read)
    {
        if (read)
        {
            desc.Profile = (ProfileData)buf.readObject();
            desc.InputDevice.hasMouse = ReadBool(buf);
            desc.InputDevice.deviceGUID = buf.readString();
            desc.Ready = ReadBool(buf);
        }
        else
        {
            buf.writeObject(desc.Profile);
            WriteBool(buf, desc.InputDevice.hasMouse);
            buf.writeString(desc.InputDevice.deviceGUID);
            WriteBool(buf, desc.Ready);
        }
    }

    /// <summary>
    /// Writes the type and id, then the loadout fields. A null description writes nothing, logs a
    /// warning and returns false.
    /// </summary>
    public static bool WriteLoadoutInfo(dp.Buffer buf, PlayerDescription desc)
    {
        if (desc != null)
        {
            WriteMsgType(buf, NetMsgType.LoadoutInfo);
            WritePlayerId(buf, desc.playerNumber);
            HandleLoadoutInfo(buf, desc, false);
            return true;
        }
        Debug.LogWarning("[WriteLoadoutInfo] PlayerDescription is null");
        return false;
    }

    /// <summary>
    /// Looks up the description by slot number and writes it. If no description is found, the null
    /// check above applies.
    /// </summary>
    public static bool WriteLoadoutInfo(dp.Buffer buf, int slotId)
    {
        return WriteLoadoutInfo(buf, Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(slotId));
    }

    private static void ReadLoadoutInfo(int src, dp.Buffer buf, int size)
    {
        if (BlockLodaoutInfo)
        {
            return;
        }
        int playerId = readPlayerId(buf);
        // Info about a slot the sender does not own is logged and dropped.
        if (playerId != src && dp.Slot.getUID(src) != dp.Slot.getUID(playerId))
        {
            Debug.LogFormat("Discarding LoadoutInfo from P{0} - player does not own slot P{1}.", src + 1, playerId + 1);
        }
        else if (!dp.Slot.isLocal(playerId))
        {
            PlayerDescription playerDescriptionByPlayerNumber = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(playerId);
            HandleLoadoutInfo(buf, playerDescriptionByPlayerNumber, true);
        }
    }

    public static void SendLoadoutInfo(PlayerDescription desc)
    {
        dp.Buffer buffer = new dp.Buffer(128);
        WriteLoadoutInfo(buffer, desc);
        Send(buffer);
    }

    /// <summary>
    /// Broadcasts the loadout of every local slot, one buffer each.
    /// </summary>
    public static void SendLoadoutInfo()
    {
        for (int i = 0; i < 4; i++)
        {
            if (dp.Slot.isLocal(i))
            {
                SendLoadoutInfo(Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(i));
            }
        }
    }

    /// <summary>
    /// Broadcasts, for each local slot, whether PlayerVotingManager has a vote recorded for it.
    /// ReadLoadoutStatus replays that value through Vote on the other peers.
    /// </summary>
    public static void SendLoadoutStatus()
    {
        for (int i = 0; i < 4; i++)
        {
            if (dp.Slot.isLocal(i))
            {
                dp.Buffer buffer = new dp.Buffer(8);
                WriteMsgType(buffer, NetMsgType.LoadoutStatus);
                WritePlayerId(buffer, i);
                buffer.writeBool(PlayerVotingManager.Instance.PlayerVoted(i));
                Send(buffer);
            }
        }
    }

    private static void ReadLoadoutStatus(int src, dp.Buffer buf, int size)
    {
        int playerId = readPlayerId(buf);
        if (playerId == src || dp.Slot.getUID(src) == dp.Slot.getUID(playerId))
        {
            bool ready = buf.readBool();
            PlayerVotingManager.Instance.Vote(playerId, ready, false);
        }
    }

    /// <summary>
    /// Asks the peer that owns the slot (addressed by its UID) to send that slot's loadout. The
    /// call does nothing once the dp.Flow session is active.
    /// </summary>
    public static void SendLoadoutRequest(int slot)
    {
        if (dp.Flow.isActive)
        {
            return;
        }
        dp.Buffer buffer = new dp.Buffer(8);
        buffer.writeMsgType(NetMsgType.LoadoutRequest);
        buffer.writePlayerId(slot);
        if (!dp.Lobby.sendBufferTo(dp.Slot.getUID(slot), buffer))
        {
            Debug.LogWarning("Failed to request info for slot " + (slot + 1));
        }

        // Hive settings are pushed to the same slot as well. SendHiveData does this only when this
        // machine is the server.
        SendHiveData(slot);
    }

    private static void ReadLoadoutRequest(int src, dp.Buffer buf, int size)
    {
        if (dp.Flow.isActive)
        {
            return;
        }
        int playerId = readPlayerId(buf);
        // Only the peer that owns the slot answers. It replies directly to the requester instead
        // of broadcasting.
        if (dp.Slot.isLocal(playerId))
        {
            dp.Buffer buffer = new dp.Buffer(128);
            bool written = WriteLoadoutInfo(buffer, playerId);
            if (written && dp.Lobby.sendBufferTo(dp.Slot.getUID(src), buffer))
            {
                Debug.LogFormat("Sent loadout info on P{0} to P{1}.", playerId + 1, src + 1);
            }
            else
            {
                Debug.LogWarningFormat("Failed to send loadout info on P{0} to P{1}.", playerId + 1, src + 1);
            }
        }
    }

    /// <summary>
    /// With to &gt;= 0 the settings go only to that slot's UID; the default of -1 broadcasts them.
    /// Only the server sends, and only before dp.Flow is active.
    /// </summary>
    public static void SendHiveData(int to = -1)
    {
        if (dp.Flow.isActive || !dp.Status.isServer)
        {
            return;
        }
        dp.Buffer buffer = new dp.Buffer(32);
        HiveManager instance = HiveManager.Instance;
        // Layout: type byte, then game type, difficulty and hive depth as signed bytes, then the
        // queen, ambush and Delphi bools. ReadHiveData reads this exact order.
        buffer.writeMsgType(NetMsgType.HiveData);
        buffer.writeByteSigned((byte)Singleton<GameInfoManager>.Instance.GameType);
        buffer.writeByteSigned((byte)instance.Difficulty);
        buffer.writeByteSigned(instance.HiveDepth);
        buffer.writeBool(instance.HasQueen);
        buffer.writeBool(instance.AmbushesEnabled);
        buffer.writeBool(instance.HasDelphi);
        
        if (to >= 0)
        {
            dp.Lobby.sendBufferTo(dp.Slot.getUID(to), buffer);
        }
        else
        {
            Send(buffer);
        }
    }

    public static void ReadHiveData(int src, dp.Buffer buf, int size)
    {
        // Hive settings are taken only from the server slot.
        if (!dp.Slot.isServer(src))
        {
            return;
        }
        HiveManager instance = HiveManager.Instance;
        // The game type the server sends is stored in LobbyType here.
        instance.LobbyType = (GAME_TYPE)buf.readByteSigned();
        instance.Difficulty = (DIFFICULTY)buf.readByteSigned();
        instance.HiveDepth = buf.readByteSigned();
        instance.HasQueen = buf.readBool();
        instance.AmbushesEnabled = buf.readBool();
        instance.HasDelphi = buf.readBool();
        Debug.Log("HIVE DATA");
    }

    /// <summary>
    /// Layout: bomb ammo, health and backpack health as ints; the backpack carrier as a signed byte
    /// (-1 for none); an isServer bool; and, only when that bool is true, the NetRandom seed.
    /// ReadSyncData depends on this order and on the seed being optional.
    /// </summary>
    public static void SendSyncData(bool isServer)
    {
        // The ammo and health sent are those of the slot that dp.Slot.findLocal returns.
        int desc = dp.Slot.findLocal();
        dp.Buffer buffer = new dp.Buffer(32);
        buffer.writeMsgType(NetMsgType.SyncData);
        PlayerDescription playerDescriptionByPlayerNumber = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(desc);
        buffer.writeInt(playerDescriptionByPlayerNumber.Player.GetComponent<InputWeaponManager>().GetBombAmmo());
        buffer.writeInt(playerDescriptionByPlayerNumber.Player.GetComponent<Health>().health);
        buffer.writeInt(HiveManager.Instance.Backpack.health.health);
        int value = -1;
        // If more than one description reports a backpack, the last one in the list is sent.
        foreach (PlayerDescription allPlayerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            if (allPlayerDescription.PlayerSharedData.PlayerBackpack.HasBackpack)
            {
                value = allPlayerDescription.playerNumber;
            }
        }
        buffer.writeByteSigned(value);
        buffer.writeBool(isServer);
        if (isServer)
        {
            buffer.writeInt(NetRandom.seed);
        }
        Send(buffer);
    }

    public static void SendSyncData()
    {
        SendSyncData(dp.Status.isServer);
    }

    /// <summary>
    /// Merges a peer's state into the local game. The sender slot src decides whose ammo and health
    /// are updated.
    /// </summary>
    private static void ReadSyncData(int src, dp.Buffer buf, int size)
    {
        GameInfoManager instance = Singleton<GameInfoManager>.Instance;
        PlayerDescription playerDescriptionByPlayerNumber = instance.GetPlayerDescriptionByPlayerNumber(src);
        playerDescriptionByPlayerNumber.Player.GetComponent<InputWeaponManager>().SetBombAmmo(buf.readInt());
        Health component = playerDescriptionByPlayerNumber.Player.GetComponent<Health>();
        // Health is merged with Max, so a peer's report can raise health but never lower it. With
        // local 40 and incoming 60 the result is 60; with incoming 30 it stays 40.
        component.health = Mathf.Max(component.health, buf.readInt());
        BackpackController backpack = HiveManager.Instance.Backpack;
        Health health = backpack.health;
        int previousHealth = health.health;
        health.health = Mathf.Max(previousHealth, buf.readInt());
        // If the merge brought the backpack back from zero or below to a positive value, its dead
        // and dying flags are cleared and its state machine is sent to Idle.
        if (health.health > 0 && previousHealth <= 0)
        {
            health.isDead = false;
            health.isDying = false;
            backpack.StateMachine.ReceiveMessage("Idle");
        }
        int carrier = -1;
        int lowestPlayerNumber = 5;
        foreach (PlayerDescription allPlayerDescription in instance.AllPlayerDescriptions)
        {
            int playerNumber = allPlayerDescription.playerNumber;
            if (allPlayerDescription.PlayerSharedData.PlayerBackpack.HasBackpack)
            {
                carrier = playerNumber;
            }
            if (playerNumber < lowestPlayerNumber)
            {
                lowestPlayerNumber = playerNumber;
            }
        }
        int newCarrier = buf.readByteSigned();
        // Carrier rule: the lower player number wins. With local carrier 2 and incoming 1, the
        // backpack is detached from 2 and picked up by 1. An incoming 3 is ignored. With no local
        // carrier (-1), any incoming carrier of 0 or more takes it. An incoming -1 changes
        // nothing.
        if (newCarrier >= 0 && (newCarrier < carrier || carrier < 0))
        {
            if (carrier >= 0)
            {
                instance.GetPlayerDescriptionByPlayerNumber(carrier).PlayerSharedData.PlayerBackpack.DetachBackpack();
            }
            instance.GetPlayerDescriptionByPlayerNumber(newCarrier).PlayerSharedData.PlayerBackpack.PickupBackpack(true);
        }
        // A message from the server carries the NetRandom seed. Adopting it is followed by
        // rebroadcasting the local loadouts.
        if (buf.readBool())
        {
            NetRandom.seed = buf.readInt();
            SendLoadoutInfo();
        }
    }

    /// <summary>
    /// The Async senders broadcast one-off world events: the type byte, then the AsyncAction
    /// subtype byte, then any extra fields. Positions are sent as truncated ints.
    /// </summary>
    public static void SendAsyncExit()
    {
        dp.Buffer b = new dp.Buffer(16);
        b.writeMsgType(NetMsgType.AsyncAction);
        b.writeByte(0);
        Send(b);
    }

    public static void SendAsyncRelicExit()
    {
        dp.Buffer b = new dp.Buffer(16);
        b.writeMsgType(NetMsgType.AsyncAction);
        b.writeByte(2);
        Send(b);
    }

    /// <summary>
    /// The door's x and y are cast to int, which truncates toward zero: 12.7 becomes 12 and -3.4
    /// becomes -3. The reader truncates local positions the same way to find the door.
    /// </summary>
    public static void SendAsyncRelicEntry(RelicRoomDoor door)
    {
        dp.Buffer b = new dp.Buffer(16);
        b.writeMsgType(NetMsgType.AsyncAction);
        b.writeByte(1);
        b.writeInt((int)door.transform.position.x);
        b.writeInt((int)door.transform.position.y);
        Send(b);
    }

    public static void SendAsyncChestOpen(TreasureChest chest)
    {
        dp.Buffer b = new dp.Buffer(16);
        b.writeMsgType(NetMsgType.AsyncAction);
        b.writeByte(3);
        b.writeInt((int)chest.transform.position.x);
        b.writeInt((int)chest.transform.position.y);
        Send(b);
    }

    public static void SendAsyncNukeActivation(NukeController nuke)
    {
        dp.Buffer b = new dp.Buffer(16);
        b.writeMsgType(NetMsgType.AsyncAction);
        b.writeByte(4);
        b.writeInt((int)nuke.transform.position.x);
        b.writeInt((int)nuke.transform.position.y);
        Send(b);
    }

    public static void SendAsyncBossDeath()
    {
        dp.Buffer b = new dp.Buffer(16);
        b.writeMsgType(NetMsgType.AsyncAction);
        b.writeByte(5);
        Send(b);
    }

    public static void SendAsyncCompleteLevel()
    {
        dp.Buffer b = new dp.Buffer(16);
        b.writeMsgType(NetMsgType.AsyncAction);
        b.writeByte(6);
        Send(b);
    }

    /// <summary>
    /// The player number goes out as a single byte after the subtype.
    /// </summary>
    public static void SendAsyncTakeBackpack(PlayerDescription pd)
    {
        dp.Buffer b = new dp.Buffer(16);
        b.writeMsgType(NetMsgType.AsyncAction);
        b.writeByte(7);
        b.writeByte(pd.playerNumber);
        Send(b);
    }

    /// <summary>
    /// Reads the subtype and logs it together with the buffer dump, which read() skips for this
    /// message type. Then it runs two switches: a shared pre-step and the action itself.
    /// </summary>
    private static void ReadAsyncAction(int src, dp.Buffer buf, int size)
    {
        AsyncAction asyncAction = (AsyncAction)buf.readByte();
        string msg = "Got " + asyncAction + " from P" + (src + 1) + ": " + dp.core.MpTools.printBuffer(buf, size);
        Debug.Log(msg);
        NetRandom.Log("[NetMsg] " + msg);

        // Before exits, relic entry and level completion, every player still in PlayerDeathState
        // is sent Falling, so dead players are not left behind in the death state.
        switch (asyncAction)
        {
            case AsyncAction.LevelExit:
            case AsyncAction.RelicEntry:
            case AsyncAction.RelicExit:
            case AsyncAction.CompleteLevel:
                foreach (PlayerDescription allPlayerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
                {
                    GameObject player = allPlayerDescription.Player;
                    StateMachine component = player.GetComponent<StateMachine>();
                    if (component.CurrentStateName == "PlayerDeathState")
                    {
                        component.ReceiveMessage("Falling");
                    }
                }
                break;
        }

        switch (asyncAction)
        {
            case AsyncAction.LevelExit:
                {
                    string currentStateName = HiveManager.Instance.LevelStateMachine.CurrentStateName;
                    // The exit is applied only from IdleLevel, so a repeated or late exit message
                    // is logged and ignored once the level has moved on.
                    if (currentStateName != "IdleLevel")
                    {
                        Debug.Log("Can't exit: current state is " + currentStateName);
                        break;
                    }
                    NetRandom.Log("NetMsg: asynchronous level exit.");
                    HiveManager.Instance.LevelStateMachine.ReceiveMessage("LevelCompleted");
                    break;
                }
            case AsyncAction.RelicEntry:
                {
                    NetRandom.Log("NetMsg: Asynchronous relic entry");
                    int x = buf.readInt();
                    int y = buf.readInt();
                    bool found = false;
                    // The door is matched by truncated x and y. The first door whose position
                    // truncates to the same whole units is used, and local sync data is sent
                    // before the room opens.
                    RelicRoomDoor[] relicRooms = Object.FindObjectsOfType<RelicRoomDoor>();
                    foreach (RelicRoomDoor relicRoomDoor in relicRooms)
                    {
                        Vector3 position = relicRoomDoor.transform.position;
                        if ((int)position.x == x && (int)position.y == y)
                        {
                            SendSyncData();
                            HiveManager.Instance.LevelSharedData.OpenRelicRoom(relicRoomDoor);
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        Debug.LogFormat("Couldn't find a relic door at ({0}, {1})", x, y);
                    }
                    break;
                }
            case AsyncAction.RelicExit:
                {
                    NetRandom.Log("NetMsg: Asynchronous relic exit");
                    StateMachine levelStateMachine = HiveManager.Instance.LevelStateMachine;
                    // If the level is already in ExitRelicRoom, nothing is sent, so a duplicate
                    // message does not restart the exit.
                    if (levelStateMachine.CurrentStateName != "ExitRelicRoom")
                    {
                        SendSyncData();
                        levelStateMachine.ReceiveMessage("ExitRelicRoom");
                    }
                    break;
                }
            case AsyncAction.TreasureChest:
                {
                    int x = buf.readInt();
                    int y = buf.readInt();
                    TreasureChest[] chests = Object.FindObjectsOfType<TreasureChest>();
                    foreach (TreasureChest treasureChest in chests)
                    {
                        Vector3 position = treasureChest.transform.position;
                        if ((int)position.x == x && (int)position.y == y)
                        {
                            // A chest that is already open is left alone, so receiving the same
                            // message twice opens it only once.
                            if (!treasureChest.Opened)
                            {
                                treasureChest.Activate();
                            }
                            break;
                        }
                    }
                    break;
                }
            case AsyncAction.NukeActivation:
                {
                    int x = buf.readInt();
                    int y = buf.readInt();
                    NukeController[] nukes = Object.FindObjectsOfType<NukeController>();
                    foreach (NukeController nukeController in nukes)
                    {
                        Vector3 position = nukeController.transform.position;
                        if ((int)position.x == x && (int)position.y == y)
                        {
                            // A nuke is activated only if it is not already active and reports
                            // CanBeActivated.
                            if (!nukeController.Activated && nukeController.CanBeActivated)
                            {
                                nukeController.Activate();
                            }
                            break;
                        }
                    }
                    break;
                }
            case AsyncAction.BossDeath:
                {
                    BossSpawner bossSpawner = Object.FindObjectOfType<BossSpawner>();
                    if (bossSpawner != null)
                    {
                        Health bossHealth = bossSpawner.BossHealth;
                        // Boss health is forced to 0 only if it is still positive. Further death
                        // handling is left to whatever watches that Health.
                        if (bossHealth.health > 0)
                        {
                            bossHealth.health = 0;
                        }
                    }
                    break;
                }
            case AsyncAction.CompleteLevel:
                {
                    InitLevelSharedData initLevelSharedData = Object.FindObjectOfType<InitLevelSharedData>();
                    if (initLevelSharedData != null)
                    {
                        initLevelSharedData.CompleteLevel();
                    }
                    break;
                }
            case AsyncAction.TakeBackpack:
                {
                    int playerNumber = buf.readByte();
                    PlayerDescription playerDescriptionByPlayerNumber = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(playerNumber);
                    // An unknown player number is ignored.
                    if (playerDescriptionByPlayerNumber == null)
                    {
                        break;
                    }
                    playerDescriptionByPlayerNumber.PlayerSharedData.PlayerBackpack.PickupBackpack(true);
                    break;
                }
        }
    }

    /// <summary>
    /// Broadcasts the scene load, then starts a 30-second watchdog that drops peers who never
    /// report the scene as loaded.
    /// </summary>
    public static void SendLoadHiveScene()
    {
        dp.Buffer b = new dp.Buffer(16);
        b.writeMsgType(NetMsgType.LoadHiveScene);
        Send(b);
        NetControllerImpl.Instance.StartCoroutine(CheckLoadHiveScene());
    }

    public static void ReadLoadHiveScene(int src, dp.Buffer buf, int size)
    {
        // Only the lobby's server may order the load. Every slot's loaded flag is cleared first,
        // so the handshake starts fresh.
        if (dp.Slot.isServer(src))
        {
            for (int i = 0; i < 4; i++)
            {
                PlayerLoadedHive[i] = false;
            }
            Singleton<GameInfoManager>.Instance.LoadScene("Hive", false);
        }
        else
        {
            Debug.LogFormat("Sender (P{0}) is not the lobby owner.", src + 1);
        }
    }

    private static IEnumerator CheckLoadHiveScene()
    {
        // The lobby id is captured before the wait. If the lobby changed during the 30 seconds,
        // the watchdog does nothing.
        int id = NetControllerImpl.LobbyID;
        yield return NetWaitFor.Seconds(NetControllerImpl.Instance, 30f);
        // Slots are dropped only while the same locked lobby is still active and dp.Flow has not
        // started.
        if (dp.Lobby.isActive && !dp.Flow.isActive && dp.Lobby.isLocked && NetControllerImpl.LobbyID == id)
        {
            bool check = false;
            for (int i = 0; i < 4; i++)
            {
                if (dp.Slot.isActive(i) && !PlayerLoadedHive[i])
                {
                    dp.Slot.drop(i);
                    check = true;
                }
            }
            // After dropping stalled slots, the check runs again, because the remaining slots may
            // now all be loaded.
            if (check)
            {
                CheckHiveSceneLoaded();
            }
        }
    }

    public static void SendHiveSceneLoaded()
    {
        for (int i = 0; i < 4; i++)
        {
            if (dp.Slot.isLocal(i))
            {
                dp.Buffer buffer = new dp.Buffer(16);
                buffer.writeMsgType(NetMsgType.HiveSceneLoaded);
                buffer.writePlayerId(i);
                Send(buffer);
            }
        }
    }

    /// <summary>
    /// Ownership is checked the same way as the other messages before the slot is marked.
    /// </summary>
    public static void ReadHiveSceneLoaded(int src, dp.Buffer buf, int size)
    {
        int playerId = buf.readPlayerId();
        if (playerId != src && dp.Slot.getUID(src) != dp.Slot.getUID(playerId))
        {
            return;
        }
        MarkHiveSceneLoaded(playerId);
    }

    /// <summary>
    /// Ids outside 0 to 3 are ignored. A slot already marked does not trigger the check again, so
    /// duplicate reports are harmless to the handshake.
    /// </summary>
    public static void MarkHiveSceneLoaded(int p)
    {
        if (p < 0 || p >= PlayerLoadedHive.Length)
        {
            return;
        }
        if (!PlayerLoadedHive[p])
        {
            PlayerLoadedHive[p] = true;
            CheckHiveSceneLoaded();
        }
    }

    /// <summary>
    /// Returns as soon as any active slot has not loaded. Inactive slots are not counted, so
    /// dropped slots do not block the start. Only the server starts dp.MP.
    /// </summary>
    public static void CheckHiveSceneLoaded()
    {
        for (int i = 0; i < 4; i++)
        {
            if (!PlayerLoadedHive[i] && dp.Slot.isActive(i))
            {
                return;
            }
        }
        if (dp.Status.isServer)
        {
            dp.MP.start();
        }
    }

    /// <summary>
    /// Once dp.Flow is active, messages go through dp.input.Sequence; before that, they are
    /// broadcast to the lobby. Only the first size bytes are sent.
    /// </summary>
    public static void Send(dp.Buffer buf, int size)
    {
        if (dp.Flow.isActive)
        {
            dp.input.Sequence.send(buf, null, size);
        }
        else
        {
            dp.Lobby.sendBuffer(buf, size);
        }
    }

    /// <summary>
    /// Uses the buffer's current write position as the length, so only the bytes actually written
    /// are sent.
    /// </summary>
    public static void Send(dp.Buffer buf)
    {
        Send(buf, buf.position);
    }

    /// <summary>
    /// Dispatch entry for every incoming message. The buffer is rewound so the type byte is read
    /// from the start, and each reader then continues from the byte after it.
    /// </summary>
    public static void read(int src, dp.Buffer buf, int size)
    {
        buf.rewind();
        int typeId = buf.readByteUnsigned();
        NetMsgType netMsgType = (NetMsgType)typeId;
        // AsyncAction is not logged here because ReadAsyncAction logs it together with its
        // subtype.
        if (netMsgType != NetMsgType.AsyncAction)
        {
            string msg = "Got " + netMsgType + " from P" + (src + 1) + ": " + dp.core.MpTools.printBuffer(buf, size);
            Debug.Log(msg);
            NetRandom.Log("[NetMsg] " + msg);
        }
        switch (netMsgType)
        {
            case NetMsgType.InputType:
                ReadInputType(src, buf, size);
                break;
            case NetMsgType.InterfaceType:
                ReadInterfaceType(src, buf, size);
                break;
            case NetMsgType.LoadoutInfo:
                ReadLoadoutInfo(src, buf, size);
                break;
            case NetMsgType.LoadoutStatus:
                ReadLoadoutStatus(src, buf, size);
                break;
            case NetMsgType.LoadoutRequest:
                ReadLoadoutRequest(src, buf, size);
                break;
            case NetMsgType.SyncData:
                ReadSyncData(src, buf, size);
                break;
            case NetMsgType.AsyncAction:
                ReadAsyncAction(src, buf, size);
                break;
            case NetMsgType.PauseExit:
                ReadPauseExit(src, buf, size);
                break;
            case NetMsgType.SyncKick:
                SyncKick(src, buf, size);
                break;
            case NetMsgType.LevelInitialized:
                SyncLevelInitialized(src, buf, size);
                break;
            case NetMsgType.LoadHiveScene:
                ReadLoadHiveScene(src, buf, size);
                break;
            case NetMsgType.HiveSceneLoaded:
                ReadHiveSceneLoaded(src, buf, size);
                break;
            case NetMsgType.PlayerStuck:
                ReadStuck(src, buf, size);
                break;
            case NetMsgType.PlayerSuicide:
                ReadSuicide(src, buf, size);
                break;
            case NetMsgType.HiveData:
                ReadHiveData(src, buf, size);
                break;
            // Unknown type bytes are logged and the rest of the buffer is ignored.
            default:
                Debug.LogWarning("Unknown packet type " + typeId);
                break;
        }
    }
}
