using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

using EasyStorage;

using GP.Audio;


namespace GP
{
    //information about all the levels in the game, includes loading/saving high scores
    public class LevelRepository
    {
        #region Variables

        //track the currentLevel that was last being played
        private int _levelLastPlayed;

        //the basic container
        List<string> _levelList;

        //remembers if the storageDeviceWasSelected
        bool _storageDeviceHasBeenSelected;

        //save device
        SharedSaveDevice _sharedSaveDevice;

        //references
        AudioManager _audioManager;
        ScreenManager _screenManager;

        //record the level data available
        private HighScoreData _highScoreData;

        //get a date to compare user med times with
        Level _medalTimesLevel;

        /// <summary>
        /// Both arrays are indexed by level number minus one and are sized from _levelList in
        /// Initialize, so Initialize must run before LoadContent fills them.
        /// </summary>
        private float[] _medalTargetTimesGold;
        private float[] _medalTargetTimesSilver;

        #endregion

        #region Properties

        //currently played
        public int? CurrentLevelNumber { get; set; }

        //count of levels
        public int LevelCount { get { return (_levelList.Count); } }

        //last played
        public int LevelLastPlayed
        {
            get { return _levelLastPlayed; }
            set { _levelLastPlayed = value; }
        }

        //full list of levels
        public List<string> LevelList { get { return (_levelList); } }

        //banner bits
        public bool StorageDeviceHasBeenSelected
        {
            get { return (_storageDeviceHasBeenSelected); }
        }

        /// <summary>
        /// Reading HasValidStorageDevice can throw, so any exception is treated as "no valid
        /// device" and the getter returns false.
        /// </summary>
        bool _sharedSaveDeviceHasValidStorageDevice_Safe
        {
            get
            {
                bool retValue = false;

                try
                {
                    retValue = _sharedSaveDevice.HasValidStorageDevice;
                }
                catch
                {
                }

                return (retValue);
            }
        }

        //score
        public int Score
        {
            get { return (_score); }
        }
        /// <summary>
        /// The setter also rebuilds _scoreString, so the display text always matches the value;
        /// write through this property, not the backing field.
        /// </summary>
        int _score{
            get {return _score_Backer;}  
            set { _score_Backer = value; _scoreString = "Score: " + _score_Backer.ToString(); }
        }
         int _score_Backer = 0;
        public string ScoreString
        {
            get { return (_scoreString); }
        }
        string _scoreString = "Score: 0";

        //combos
        public int ComboCounter
        {
            get { return (_comboCounter); }
        }
        /// <summary>
        /// The setter rebuilds _comboCounterString in the same way, so a delta or an absolute set
        /// both refresh the "Combos x N" text.
        /// </summary>
        int _comboCounter {
            get {return _comboCounter_Backer;}    
            set { _comboCounter_Backer = value; _comboCounterString = "Combos x " + _comboCounter_Backer.ToString(); }
        }
        int _comboCounter_Backer = 0;
        public string ComboCounterString
        {
            get { return (_comboCounterString); }
        }
        string _comboCounterString = "Combos x 0";
  

        #endregion


        #region Initializers

        //Constructor
        public LevelRepository(ScreenManager screenManager)
        {
            _screenManager = screenManager;
        }    

        /// <summary>
        /// Must run before LoadContent and before any status query, because it creates _levelList
        /// and sizes the medal arrays from its count.
        /// </summary>
        public void Initialize()
        {
            _sharedSaveDevice = (SharedSaveDevice)Game1.GameServices.GetService(typeof(SharedSaveDevice));
            _sharedSaveDevice.DeviceSelected += OnSharedSaveDevice_DeviceSelected;
            _sharedSaveDevice.DeviceSelectorCanceled += OnSharedSaveDevice_DeviceSelectorCanceled;
            _sharedSaveDevice.DeviceDisconnected += OnSharedSaveDevice_DeviceDisconnected;

            _audioManager = (AudioManager)Game1.GameServices.GetService(typeof(AudioManager));

            //populate all the levels in the game
            _levelList = new List<string>();

            // The order of this list fixes each level's number: index 0 is level 1. The names are
            // also the layer names looked up in MedalTimes.xml and part of each level's file name,
            // so renaming or reordering a level changes what it loads and which saved score lines
            // up with it.
            _levelList.Add("Familiar Tools");           //level 1
            _levelList.Add("Two Gerbils One Cup");      //level 2
            _levelList.Add("Marching Penguins");        //level 3
            _levelList.Add("Om Nom Nom");               //level 4
            _levelList.Add("Champagne and Belvedere");  //level 5
            _levelList.Add("I'd Hit That");             //level 6
            _levelList.Add("Pack Ur Pipe");             //level 7
            _levelList.Add("Orange Clock Work");        //level 8
            _levelList.Add("Rear Admiral");             //level 9
            _levelList.Add("Neptune's Powah");          //level 10
            _levelList.Add("House of Chain");          //level 11
            _levelList.Add("Avatar Hop");               //level 12
            _levelList.Add("Heavenly Melons");          //level 13
            _levelList.Add("Toss M'Back");              //level 14
            _levelList.Add("Nuclear Wezzel");           //level 15
            _levelList.Add("Iron Defence");             //level 16
            _levelList.Add("Square Peg Round Hole");    //level 17
            _levelList.Add("Hello to my Little Friends");   //level 18
            _levelList.Add("Love Yur Tots");            //level 19
            _levelList.Add("None Shall Pass");          //level 20
            _levelList.Add("Come To Rest");             //level 21
            _levelList.Add("Desert Path");              //level 22
            _levelList.Add("Four Rooms");               //level 23
            _levelList.Add("Opposite Reaction");        //level 24
            _levelList.Add("Dreaded Iron");             //level 25
            _levelList.Add("McMort's Mangled Iron Machine");    //level 26
            _levelList.Add("Drop uh Deuce");            //level 27
            _levelList.Add("Pile of Stools");           //level 28
            _levelList.Add("The Iron Belly");           //level 29
            _levelList.Add("Another Paralyzer");        //level 30
            _levelList.Add("I MAED A L3V3L W1TH G3r8ils 1NIT!!1!");     //level 31
            _levelList.Add("Goodbye to my Little Friends");     //level 32
            _levelList.Add("Just a Fling");             //level 33
            _levelList.Add("Garbage Disposal");         //level 34
            _levelList.Add("Iron Tears");               //level 35
            _levelList.Add("The One King");             //level 36                      
            _levelList.Add("Flying Penguin Hidden Gerbil");     //level 37
            _levelList.Add("Infernal Planks");          //level 38
            _levelList.Add("Smooth Operator");          //level 39
            _levelList.Add("Great Escape");             //level 40
            _levelList.Add("Finale!");                  //level 41

            //one medal target per level
            _medalTargetTimesGold = new float[_levelList.Count];
            _medalTargetTimesSilver = new float[_levelList.Count];
        }

        public void LoadContent()
        {
            //read all the medal times
            _medalTimesLevel = Level.FromFile("Content/LevelMedalTimes/MedalTimes.xml", _screenManager.ContentManager);

            //marking up the levels
            for (int i = 0; i < _levelList.Count; i++)
            {            
                // Each level's medal times are stored in the MedalTimes file as a layer named
                // after the level, with the gold time in ScrollSpeed.X and the silver time in
                // ScrollSpeed.Y, in seconds.
                Layer layer = _medalTimesLevel.GetLayerByName(_levelList[i]);
                if (layer != null)
                {
                    _medalTargetTimesGold[i] = layer.ScrollSpeed.X;
                    _medalTargetTimesSilver[i] = layer.ScrollSpeed.Y;
                }
                else
                {
                    // When no layer carries the level's name, default targets of 21 s gold and 54
                    // s silver are used.
                    _medalTargetTimesGold[i] = 21f;
                    _medalTargetTimesSilver[i] = 54f;
                }
            }
        }

        #endregion

        #region Handler Methods

        public void PromptForSaveDevice()
        {
            if (_sharedSaveDevice != null)
            {
                _sharedSaveDevice.PromptForDevice();
            }
        }

        public void SetComboCounterDelta(int newCombo)
        {
            _comboCounter += newCombo;
        }

        public void SetComboCounterAbsolute(int newCombo)
        {
            _comboCounter = newCombo;
        }

        #endregion

        #region Storage Device Methods

        //If the game loses its selected storage device, prompt the user to select a new one
        private void OnSharedSaveDevice_DeviceDisconnected(object sender, SaveDeviceEventArgs e)
        {
            // Force re-opens the device selector instead of carrying on without storage; the
            // prompt goes to the last controlling player when one is known.
            e.Response = SaveDeviceEventResponse.Force;
            if (_screenManager.ControllingPlayerLastSeen != null)
                e.PlayerToPrompt = _screenManager.ControllingPlayerLastSeen.Value;
        }

        //If the user cancels the device selector, force them to select a new device.
        private void OnSharedSaveDevice_DeviceSelectorCanceled(object sender, SaveDeviceEventArgs e)
        {
            e.Response = SaveDeviceEventResponse.Force;
            if (_screenManager.ControllingPlayerLastSeen != null)
                e.PlayerToPrompt = _screenManager.ControllingPlayerLastSeen.Value;

            // A fresh default save is built in memory, so status queries have data even without a
            // device.
            CreateDefaultSaveFile();
        }

        //When the user has selected a valid device, load the high scores
        private void OnSharedSaveDevice_DeviceSelected(object sender, EventArgs e)
        {
            //then check and create a save file if needed, and reload it safely
            _storageDeviceHasBeenSelected = true;

            bool fileExists = false;
            try
            {
                fileExists = _sharedSaveDevice.FileExists(_highScoresFilename);
            }
            catch
            {
                // FileExists may throw when the device is in a bad state; the defaults are used
                // without writing over a save file that may be there.
                CreateDefaultSaveFile(false);
                return;
            }

            if (!fileExists)
                CreateDefaultSaveFile();
            else
                LoadHighScores();
        }

        public void DeleteAndRecreateSaveFile()
        {
            //assume we have the _sharedSaveDevice
            if(_sharedSaveDeviceHasValidStorageDevice_Safe)
            {
                try
                {
                    _sharedSaveDevice.Delete(_highScoresFilename);
                }
                catch
                {
                }
            }

            //then always create the file
            CreateDefaultSaveFile();
        }

        #endregion

        #region Game Asset Methods

        public bool GetMachineGunAvailablity()
        {
            // The machine gun is available once the last level (number LevelCount, 41) is no
            // longer locked.
            if (GetLevelStatus(_levelList.Count) != LevelCompletionStatus.Locked)
                return (true);

            return(false);
        }


        //check and return the number an individual level was set to
        public LevelCompletionStatus GetLevelStatus(int levelNumber)
        {
            if (levelNumber < 1 || levelNumber > _levelList.Count)
                return (LevelCompletionStatus.Locked);

            //do some safety stuff in case we opened the game on frame 2/3
            if (_highScoreData.Status == null || levelNumber > _highScoreData.Status.Count<LevelCompletionStatus>())
            {
                CreateDefaultSaveFile();
            }

            return (_highScoreData.Status[levelNumber - 1]);
        }

        public int GetLevelMedalsNeededAbsolute(int levelNumber)
        {
            // Medals needed go up by 7 for every 10 levels: levels 1-10 need 0, 11-20 need 7,
            // 21-30 need 14, 31-40 need 21 and 41 needs 28. Level 40 is set apart at 39.
            int levelGroup = (levelNumber - 1) / 10;
            int retValue = levelGroup * 7;

            if (levelNumber == 40)
                retValue = 39;

            return (retValue);
        }

        public int GetLevelMedalsNeededRelative(int levelNumber)
        {
            int medalCount = GetMedalCount();
            int medalsNeeded = GetLevelMedalsNeededAbsolute(levelNumber);

            // A zero or negative result means enough medals have been earned.
            return (medalsNeeded - medalCount);
        }

        //check and return the number an individual level was set to
        public string GetLevelStatusDisplayString(int levelNumber)
        {
            if (levelNumber < 1 || levelNumber > _levelList.Count)
                return ("Status: Locked");

            LevelCompletionStatus levelCompletionStatus = GetLevelStatus(levelNumber);

            string retValue;
            switch (levelCompletionStatus)
            {
                case LevelCompletionStatus.Locked:
                    int medals = GetLevelMedalsNeededAbsolute(levelNumber);
                    retValue = medals.ToString() + " Medals to Unlock";
                    break;

                case LevelCompletionStatus.Unlocked:
                    retValue = "Status: Unlocked";
                    break;

                case LevelCompletionStatus.Completed:
                    retValue = "Status: Completed";
                    break;

                case LevelCompletionStatus.Completed_Gold:
                    retValue = "Status: Gold Medal";
                    break;

                case LevelCompletionStatus.Completed_Silver:
                    retValue = "Status: Silver Medal";
                    break;

                case LevelCompletionStatus.Completed_Bronze:
                    retValue = "Status: Bronze Medal";
                    break;

                default:
                    retValue = "Status: Not known";
                    break;
            }

            return (retValue);
        }

        public bool GetLevelsPerfectlyCompleteFlag()
        {
            // The loop stops at LevelCount - 1, so the last level is never checked.
            for (int i = 0; i < LevelCount - 1; i++)
            {
                int levelNumber = i + 1;

                LevelCompletionStatus levelCompletionStatus = GetLevelStatus(levelNumber);

                // This relies on the enum order putting every medal value at or above
                // Completed_Gold.
                if (levelCompletionStatus < LevelCompletionStatus.Completed_Gold)
                {
                    return (false);
                }
            }

            return (true);
        }

        public int GetMedalCount()
        {
            int retValue = 0;
            // The last level is not counted here either, so the most medals possible is LevelCount
            // - 1 (40).
            for (int i = 0; i < LevelCount - 1; i++)
            {
                int levelNumber = i + 1;

                LevelCompletionStatus levelCompletionStatus = GetLevelStatus(levelNumber);

                // Counts one medal per level at Completed_Bronze or above in the enum order,
                // whatever the medal colour.
                if (levelCompletionStatus >= LevelCompletionStatus.Completed_Bronze)
                {
                    retValue++;
                }
            }

            return (retValue);
        }

        public string GetLevelDate(int levelNumber)
        {
            string retValue;

            if (levelNumber < 1 || levelNumber > _levelList.Count)
            {
                retValue = "Not known";
            }
            else
            {
                DateTime levelDate = _highScoreData.CreateDate[levelNumber - 1];

                retValue = levelDate.ToString();
            }

            return (retValue);
        }

        public string GetLevelTime(int levelNumber)
        {
            string retValue;

            if (levelNumber < 1 || levelNumber > _levelList.Count)
            {
                retValue = "0.0";
            }
            else
            {
                int levelTimeInt = _highScoreData.Score[levelNumber - 1];
                // Scores are kept in tenths of a second, so a stored 123 shows as 12.3 s.
                float levelTimeFloat = (float)levelTimeInt / 10;

                retValue = ExtensionMethods.ToTimeStringHHMMSSs(levelTimeFloat, FloatToTimeStringSeparatorType.Letter);
            }

            return (retValue);
        }

        public string GetLevelMedalTargetTimeGold(int levelNumber)
        {
            //get the target, give it some initial 'not-set' value
            float targetlevelTimeFloat;
            if (levelNumber < 1 || levelNumber > _levelList.Count)
            {
                targetlevelTimeFloat = 21f;
            }
            else
            {
                targetlevelTimeFloat = _medalTargetTimesGold[levelNumber - 1];

            }

            return (ExtensionMethods.ToTimeStringHHMMSSs(targetlevelTimeFloat, FloatToTimeStringSeparatorType.Letter));
        }
        
        public string GetLevelMedalTargetTimeSilver(int levelNumber)
        {
            //get the target, give it some initial 'not-set' value
            float targetlevelTimeFloat;
            if (levelNumber < 1 || levelNumber > _levelList.Count)
            {
                targetlevelTimeFloat = 54f;
            }
            else
            {
                targetlevelTimeFloat = _medalTargetTimesSilver[levelNumber - 1];
            }

            return (ExtensionMethods.ToTimeStringHHMMSSs(targetlevelTimeFloat, FloatToTimeStringSeparatorType.Letter));    
        }

        public void GetLevelMedalTargetTimeValues(int levelNumber, ref float timeSilver, ref float timeGold)
        {
            if (levelNumber < 1 || levelNumber > _levelList.Count)
            {
                timeSilver = 54f;
                timeGold = 54f;
            }
            else
            {
                timeSilver = _medalTargetTimesSilver[levelNumber - 1];
                timeGold = _medalTargetTimesGold[levelNumber - 1];
            }
        }

        public string GetLevelCompletedByName(int levelNumber)
        {
            string retValue;

            if (levelNumber < 1 || levelNumber > _levelList.Count)
            {
                retValue = "Not known";
            }
            else
            {
                retValue = _highScoreData.PlayerName[levelNumber - 1].ToString();
            }

            return (retValue);
        }

        public LevelCompletionStatus SaveLevelStatusAndTime(int levelNumber, LevelCompletionStatus newLevelCompletionStatus, float newTime, PlayerIndex playerIndex)
        {
            if (levelNumber < 1 || levelNumber > _levelList.Count)
            {
                return (newLevelCompletionStatus);
            }

            //convert the in-game float to int() which is what we use for storing data, then to tenths of second
            int newTimeInt = (int)(Math.Round(newTime, 1)*10);

            //need to recalc gold and silver date again 
            if (newLevelCompletionStatus == LevelCompletionStatus.Completed)
            {
                float targetlevelTimeFloatGold = _medalTargetTimesGold[levelNumber - 1];
                int medalTimeGoldInt = (int)(Math.Round(targetlevelTimeFloatGold, 1) * 10);

                float targetlevelTimeFloatSilver = _medalTargetTimesSilver[levelNumber - 1];
                int medalTimeSilverInt = (int)(Math.Round(targetlevelTimeFloatSilver, 1) * 10);

                // The target times are rounded to tenths the same way, so a time equal to the
                // target earns that medal: a 21 s gold target becomes 210, and a run of 21.0 s is
                // gold.
                if (newTimeInt <= medalTimeGoldInt)
                {
                    newLevelCompletionStatus = LevelCompletionStatus.Completed_Gold;
                }
                else if (newTimeInt <= medalTimeSilverInt)
                {
                    newLevelCompletionStatus = LevelCompletionStatus.Completed_Silver;
                }
                else
                {
                    newLevelCompletionStatus = LevelCompletionStatus.Completed_Bronze;
                }

            }

            //1. check if a better completed_state has been achieved
            //2. else check if a better time has been achieved within the same state
            //3. and if the above, update the player and date
            bool doFileUpdate = false;

            LevelCompletionStatus oldLevelCompletionStatus = _highScoreData.Status[levelNumber - 1];
            int oldScore = _highScoreData.Score[levelNumber - 1];

            //check if a better completed_state has been achieved
            if (newLevelCompletionStatus > oldLevelCompletionStatus)
            {
                SetLevelStatus(levelNumber, newLevelCompletionStatus, playerIndex, newTimeInt);
                doFileUpdate = true;
            }

            //check if a better time has been achieved within the same state
            if ((newLevelCompletionStatus == oldLevelCompletionStatus) && (newTimeInt <= oldScore))
            {
                SetLevelStatus(levelNumber, newLevelCompletionStatus, playerIndex, newTimeInt);
                doFileUpdate = true;
            }

            //work out if any new level has been unlocked and change if so
            if (CheckLevelsAndOpenMoreIfNeeded(playerIndex))
            {
                doFileUpdate = true;
            }


            //and save if needed
            if (doFileUpdate)
            {
                SaveHighScores();
            }

            return (newLevelCompletionStatus);
        }

        private void SetLevelStatus(int levelNumber, LevelCompletionStatus newLevelCompletionStatus, PlayerIndex playerIndex, int newTimeInt)
        {
            _highScoreData.Status[levelNumber - 1] = newLevelCompletionStatus;
            _highScoreData.PlayerName[levelNumber - 1] = MainMenuScreen.GetPlayerName(playerIndex);
            _highScoreData.Score[levelNumber - 1] = newTimeInt;
            _highScoreData.CreateDate[levelNumber - 1] = DateTime.Now;
        }

        #endregion

        #region File Load / Save / Unlock Methods

        //public methods for saving current settings
        public void SaveOptions()
        {
            PrepareSaveOptions();
            SaveHighScores();
        }

        //public methods for saving current settings
        private void PrepareSaveOptions()
        {
            //use existing repo
            _highScoreData.EffectsVolume = _audioManager.EffectsVolume;
            _highScoreData.MusicVolume = _audioManager.MusicVolume;
            _highScoreData.UseMouse = _screenManager.UseMouse;
            _highScoreData.LevelLastPlayed = _levelLastPlayed;
        }


        /// <summary>
        /// Replaces all progress with defaults and writes it out, unless save is false. Options are
        /// taken from the live audio and screen managers, so the current settings survive the reset.
        /// </summary>
        void CreateDefaultSaveFile(bool save = true)
        {
            _highScoreData = new HighScoreData(_levelList.Count);

            //update all the switch states
            PrepareSaveOptions();

            //make the first couple of levels available by default
            UnlockLevel(0, "Mr Ger Bill");
            UnlockLevel(1, "Ms Roe Dent");
            UnlockLevel(2, "studio.example");
            UnlockLevel(3, "gamesite.example");
            UnlockLevel(4, "G. Bill");
            UnlockLevel(5, "R. Dent");
            UnlockLevel(6, "Mr Gerbil");
            UnlockLevel(7, "studio.example");
            UnlockLevel(8, "Ms Roe Dent");
            UnlockLevel(9, "Ms Roe Dent");

            //set all other level as locked
            for (int i = 10; i < _levelList.Count; i++)
            {
                _highScoreData.Status[i] = LevelCompletionStatus.Locked;
                _highScoreData.PlayerName[i] = "A Gerbil";
                _highScoreData.Score[0] = 0;
                _highScoreData.CreateDate[i] = DateTime.Now;
            }

            //add checking in case more levels are added at any point later
            _highScoreData.Count = _levelList.Count;    

            //save it
            if (save)
                SaveHighScores();
        }

        private void UnlockLevel(int levelZeroBased, string unlockedBy)
        {
            _highScoreData.Status[levelZeroBased] = LevelCompletionStatus.Unlocked;
            _highScoreData.PlayerName[levelZeroBased] = unlockedBy;
            _highScoreData.Score[levelZeroBased] = 0;
            _highScoreData.CreateDate[levelZeroBased] = DateTime.Now;
        }

        //save the file and hope for the best
        private void SaveHighScores()
        {
            // With no device the call only logs and returns; changes stay in memory until the next
            // save that succeeds.
            if (!_sharedSaveDeviceHasValidStorageDevice_Safe)
            {
                Logging.WriteLine("==> In LevelRepository.SaveHighScore no storageDevice so skipping save", new object[0]);
                return;
            }

            try
            {
                _sharedSaveDevice.Save(_highScoresFilename, new SaveAction(WriteHighScoreData));
            }
            catch
            {
                Logging.WriteLine("==> Error in LevelRepository.SaveHighScores, probably nothing was saved", new object[0]);
            }
        }


        //try and load the given file, or create a new default file safely
        private void LoadHighScores()
        {
            //also always make sure the game is part purchased before loading levels
            if (Guide.IsTrialMode)
            {
                CreateDefaultSaveFile();
                return;
            }

            //also check if there is not a valid storage deviceand bombout
            if (!_sharedSaveDeviceHasValidStorageDevice_Safe)
            {
                Logging.WriteLine("==> In LevelRepository.LoadHighScores no storageDevice so skipping load", new object[0]);
                CreateDefaultSaveFile();
                return;
            }

            //then load and handle bad files safely
            try
            {
                // Load replaces _highScoreData through the reader callback. Options are copied
                // back only after a load that worked. A file that cannot be read is left as it
                // is and the defaults are used; a bad file is replaced by the defaults.
                _sharedSaveDevice.Load(_highScoresFilename, new LoadAction(ReadHighScoreData));

                //reset switches back again
                _audioManager.MusicVolume = _highScoreData.MusicVolume;
                _audioManager.EffectsVolume = _highScoreData.EffectsVolume;
                _screenManager.UseMouse = _highScoreData.UseMouse;
                _levelLastPlayed = _highScoreData.LevelLastPlayed;
            }
            catch (IOException)
            {
                Logging.WriteLine("==> Error reading in LevelRepository.LoadHighScores, using the defaults", new object[0]);
                CreateDefaultSaveFile(false);
            }
            catch
            {
                Logging.WriteLine("==> Error in LevelRepository.LoadHighScores, re-creating a new default file", new object[0]);
                CreateDefaultSaveFile();
            }
        }




        //remember to update this method if more levels are added... :-
        public bool CheckLevelsAndOpenMoreIfNeeded(PlayerIndex playerIndex)
        {
            //count how many medals _we_ have
            int totalMedalsEarned = GetMedalCount();

            // Stopping at LevelCount - 1 means the last level is never unlocked by this loop.
            for (int i = 0; i < LevelCount - 1; i++)
            {
                int levelNumber = i + 1;

                LevelCompletionStatus levelCompletionStatus = GetLevelStatus(levelNumber);
                int medalsNeeded = GetLevelMedalsNeededAbsolute(levelNumber);

                if (levelCompletionStatus == LevelCompletionStatus.Locked && totalMedalsEarned >= medalsNeeded)
                {
                    // Unlocking stamps the player name and date and sets the score to 0, the same
                    // as the default unlocks.
                    SetLevelStatus(levelNumber, LevelCompletionStatus.Unlocked, playerIndex, 0);
                }
            }

            return(true);
        }



        #endregion

        #region Streaming file load/save methods

        void WriteHighScoreData(StreamWriter writer)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(HighScoreData));
            serializer.Serialize(writer.BaseStream, _highScoreData);
        }


        void ReadHighScoreData(StreamReader reader)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(HighScoreData));
            _highScoreData = (HighScoreData)serializer.Deserialize(reader.BaseStream);
        }

        #endregion


        #region Static file name methods

        //Directory for level data
        public string GetLevelFilename(int levelNumber)
        {
            // levelNumber is 1-based and is not range-checked, so 0 or a number above LevelCount
            // throws.
            return ("Content/LevelData/" + _levelList[levelNumber - 1] + ".xml");
        }
        public string GetBackgroundFilename(string background)
        {
            return ("Content/LevelData/" + background + ".xml");
        }

        //final score
        readonly string _highScoresFilename = "highscores.xml";

        #endregion
    }



    /// <summary>
    /// Serialized with XmlSerializer, so public field names are the saved XML element names;
    /// renaming them breaks loading of existing saves.
    /// </summary>
    [Serializable]
    public struct HighScoreData
    {
        #region Variables
        //for serializaion
        public int MusicVolume;
        public int EffectsVolume;
        public bool UseMouse;

        public int LevelLastPlayed;

        //for level data
        public LevelCompletionStatus[] Status;
        public string[] PlayerName;
        public int[] Score;
        public DateTime[] CreateDate;

        //for speedrun data
        public string[] SR_PlayerName;
        public int[] SR_SecondsToComplete;
        public DateTime[] SR_CreateDate;

        //count
        public int Count;

        #endregion

        //constructors
        public HighScoreData(int count)
        {
            MusicVolume = 0;
            EffectsVolume = 0;
            UseMouse = false;

            // LevelLastPlayed starts at 1, so a new save points at the first level.
            LevelLastPlayed = 1;

            Status = new LevelCompletionStatus[count];
            PlayerName = new string[count];
            Score = new int[count];
            CreateDate = new DateTime[count];

            SR_PlayerName = new string[count];
            SR_SecondsToComplete = new int[count];
            SR_CreateDate = new DateTime[count];

            Count = count;
        }
    }
}
