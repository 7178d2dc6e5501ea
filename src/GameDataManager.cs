/*
 * Keeps two save objects in memory, one for system data and one for data the player may wipe, and
 * moves them to and from JSON files in a folder that depends on the platform. The constructor
 * builds default objects and then loads each file. A load that finds no file writes the defaults
 * out instead, so both files exist once construction finishes. Saving turns the object into JSON
 * and hands the text to DataSaver. Saving the wipeable data first stamps it with the current
 * client version, which CheckDetelableGameData later compares to decide whether to reset it.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public class GameDataManager
{
    public const string m_DataFileNameXML = "XML.dat";
    public const string m_DataFileNameMessagePack = "MsgPack.dat";
    public const string m_DataFileNameJson = "Json.dat";

    public const string m_DataFileNameSystemSave = "SystemSave.dat";
    public const string m_DataFileNameDeletableSave = "DeletableSave.dat";

    //各種遊戲資料變數//
    public GameSystemData m_GameSystemData;//記錄不會被玩家清除的系統存檔
    public DeletableGameData m_DeletableGameData;//記錄玩家可以清除的遊戲存檔

    DataSaver m_DataSaver = new DataSaver();
    XmlCovertor m_XmlCovertor = new XmlCovertor();
    MessagePackCovertor m_MsgPackerCovertor = new MessagePackCovertor();
    SwdJsonCovertor m_JsonCovertor = new SwdJsonCovertor();

    public GameDataManager()
    {
        // Defaults must exist before loading, because a missing file makes the load methods save
        // these objects as the file's first content.
        m_GameSystemData = new GameSystemData();
        m_DeletableGameData = new DeletableGameData();

        LoadData(m_DataFileNameSystemSave);
        LoadDeletableGameData(m_DataFileNameDeletableSave);
    }

    /// <summary>
    /// Writes both save files under their fixed names; the overload that takes a name writes only
    /// the system data.
    /// </summary>
    public void SaveData()
    {
        SaveData(m_DataFileNameSystemSave);
        SaveDeletableGameData(m_DataFileNameDeletableSave);
    }

    public void SaveData(string fileName)
    {
        SaveGameSystemData(fileName);
    }

    public void SaveGameSystemData(string fileName)
    {
        string _filePath = GetDataPath() + "/" + fileName;
        string _output = m_JsonCovertor.serializeObject(m_GameSystemData);
        m_DataSaver.CreateFileForStringData(_filePath, _output, true);
    }

    public void SaveDeletableGameData(string fileName)
    {
        // Only a non-empty client version replaces the stored one, so a missing config value keeps
        // whatever version the data already carried.
        if (!string.IsNullOrEmpty(Project2ConfigReader.ClientVersion))
        {
            m_DeletableGameData.VersionString = Project2ConfigReader.ClientVersion;
        }

        string _filePath = GetDataPath() + "/" + fileName;
        string _output = m_JsonCovertor.serializeObject(m_DeletableGameData);
        m_DataSaver.CreateFileForStringData(_filePath, _output, true);
    }

    public void LoadData(string fileName)
    {
        LoadGameSystemData(fileName);
    }

    public void LoadGameSystemData(string fileName)
    {
        string _filePath = GetDataPath() + "/" + fileName;
        // Only the deserialization call is timed, since the file is read before the stopwatch
        // starts; the elapsed milliseconds are logged through ZalleNo.Log.
        Stopwatch sw = new Stopwatch();
        sw.Reset();
        if (m_DataSaver.hasFile(_filePath))
        {
            string _loadedString = m_DataSaver.LoadFileForStringData(_filePath, true);
            sw = Stopwatch.StartNew();
            // The loaded object replaces the default that the constructor built.
            m_GameSystemData = m_JsonCovertor.deserializeObject<GameSystemData>(_loadedString);
            sw.Stop();
            var _milliseconds = sw.ElapsedMilliseconds;
            string msg = string.Format("Json時間： {0} ms\r\n", _milliseconds);
            ZalleNo.Log(MsgLv.ENUM_LoadTime, msg);
        }
        else
        {
            // With no file yet, the current in-memory object is written out so that later loads
            // find a file.
            if (m_GameSystemData != null)
            {
                SaveGameSystemData(fileName);
            }
        }
    }

    public void CheckDetelableGameData()
    {
        string _dataVersion = this.m_DeletableGameData.VersionString;
        string _curVersion =  Project2ConfigReader.ClientVersion;
        string[] _dataVersions = _dataVersion.Split('.');
        string[] _curVersions = _curVersion.Split('.');

        if (_dataVersions.Length != _curVersions.Length)
        {
            // The fresh object is saved at once, and that save stamps it with the current version,
            // so the next check finds a match.
            m_DeletableGameData = new DeletableGameData();
            SaveDeletableGameData(GameDataManager.m_DataFileNameDeletableSave);
            return;
        }

        // When both sides have the same count but fewer than four segments, nothing is compared
        // and the data is kept.
        if (_dataVersions.Length >= 4 && _curVersions.Length >= 4)
        {
            if (!_dataVersions[3].Equals(_curVersions[3]))
            {
                m_DeletableGameData = new DeletableGameData();
                SaveDeletableGameData(GameDataManager.m_DataFileNameDeletableSave);
            }
        }
    }

    public void LoadDeletableGameData(string fileName)
    {
        string _filePath = GetDataPath() + "/" + fileName;
        Stopwatch sw = new Stopwatch();
        sw.Reset();
        if (m_DataSaver.hasFile(_filePath))
        {
            string _loadedString = m_DataSaver.LoadFileForStringData(_filePath, true);            
            sw = Stopwatch.StartNew();
            m_DeletableGameData = m_JsonCovertor.deserializeObject<DeletableGameData>(_loadedString);
            sw.Stop();
            var _milliseconds = sw.ElapsedMilliseconds;
            string msg = string.Format("Json時間： {0} ms\r\n", _milliseconds);
            ZalleNo.Log(MsgLv.ENUM_LoadTime, msg);
        }
        else
        {
            if (m_DeletableGameData != null)
            {
                SaveDeletableGameData(fileName);
            }
        }
    }

    /// <summary>
    /// Windows, macOS and Linux players and the Windows and macOS editors use the application data
    /// folder; every other platform uses the persistent data folder.
    /// </summary>
    public static string GetDataPath()
    {
        if( Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.LinuxPlayer)
        {
            return Application.dataPath;
        }
        else
        {
            return Application.persistentDataPath;
        }
    }
}
