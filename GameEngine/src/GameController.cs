using System;
using System.Collections.Generic;
using System.Linq;
using RenriVel;

namespace GameEngine
{
    /// <summary>
    /// Cached per-family counts for the progress graph. ShowBadge stays set until GetBadge hands
    /// the badge out.
    /// </summary>
    public class FamilyProgress
    {
        public String Name;
        public int CountGoal;
        public int CountTotal;
        public int CountOK;
        public bool ShowBadge;
        public int ID;
        
        public FamilyProgress(int inID)
        {
            ID = inID;
        }
    }

    public class GameController
    {
        // The one and unique instance
        static GameController instance;
        // Reference to the hardware dependent implementation
        public static IGamePlatform platform;
        // Reference to the setup variant object
        public static IRenriVel setup;
        /// <summary>
        /// A single full-value answer makes a word count as known.
        /// </summary>
        public static int kWordKnowConst = 1;
        /// <summary>
        /// Reaching this level ends the game. It is also the highest puzzle level read.
        /// </summary>
        public static int kLastLevel = 11;

/***************************************************************
 * Persistent variables
 **************************************************************/
        // Total score of points
        private int Score;
        // Points to be won for right answer
        private int MaxScore;
        // Main state of the state machine
        private PhaseEnum CurrentState;
        // Current grid of words
        private List<List<WelnozoTranslate>> Grid;
        // Word the grid represents
        private WelnozoTranslate WordInGrid = null;
        // Word to be played
        private WelnozoTranslate CurrentWord = null;
        // Last Word played by the user
        private WelnozoTranslate LastUserPlay = null;
        // Whether the user has already failed once for the word or not
        private bool HasTilted = false;
        // List of the words to be played
        private List<WelnozoTranslate> Words;
        // Progress of each word family
        private Dictionary<int, FamilyProgress> FamilyLevels = null;
        // Random number generator to be used
        private Random MyRandomGenerator;
        // Guessing grid has 12 cells (4 rows of 3)
        // So we have a bit asigned for each cell, if 0 then it's an option
        // if 1, then it's not an option
        private int GridRemains;
        // Level of the game, the lower, the easier
        private int Level;
        // Points for the puzzle: Everytime the user gets a right answer
        // it gets add the points she got. When the total is 200 the 
        // user gets a puzzle piece. WE DONT RECORD THE NUMBER OF PIECES,
        // this counter is resetted after the piece is given
        private int PuzzleWords = 0;
        // Solution of the previous puzzle. We keep this only while the
        // user hasn't completed the subsequent puzzle.
        // Also it's used to show solution
        private List<String> PreviousPuzzle;
        // Order of the puzzle's pieces required to solve it
        private List<String> CurrentPuzzle;

/****************************************************************************
 * Non persistent variables
 ***************************************************************************/
        // Jumps to the level before the last one and plays in quick mode
        public void LevelTen()
        {
            QuickMode = true;
            SetPhase(PhaseEnum.GuessWord);
            // One level before the end, so solving one more puzzle finishes the game. In quick
            // mode every full answer gives a whole piece.
            SetLevel(kLastLevel - 1);
            SetPuzzleWords(0);
            GeneratePuzzle();
        }
        public bool QuickMode = false;
        // Flag used to ask when should we bling
        bool ShouldBling = false;
        // Score towards next bling. When it exceeds 43, then we CAN bling
        int BlingScore = 0;
        // We don't want to reward the user the same sentence
        // we choose the next one to reward the user with
        private int BlingIndex;
        private List<String> BlingWords;
        // List of puzzles
        Dictionary<int, List<String>> puzzles;
        // Index for the next puzzle to be played
        int currentindex = 0;

/****************************************************************************
 * All methods
 ***************************************************************************/
        GameController()
        {
            // Ticks modulo 1,000,000 always fits in an int, so the cast cannot overflow.
            MyRandomGenerator = new Random((int)(DateTime.Now.Ticks % 1000000));
            // Reads setup's package files and the database, so SetVariant must be called before
            // the first Instance access.
            LoadGameState();
        }
        
        static readonly object instanceLock = new object();

        //Singleton access, also from the pages' worker threads
        public static GameController Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new GameController();
                    }
                    return instance;
                }
            }
        }

        // Each platform must call this method to set the platform 
        // they want to run the game on
        public static void SetPlatform(IGamePlatform inPlatform)
        {
            platform = inPlatform;
        }

        // Each platform must call this method to set the content variant
        // they want to run and then when the user changes it
        public static void SetVariant(IRenriVel inSetup)
        {
            setup = inSetup;
        }

        // Mainly restore object previously saved
        public void LoadGameState()
        {

            Score               = DBController.GetParameter(ParameterEnum.Score);
            MaxScore            = DBController.GetParameter(ParameterEnum.MaxScore);
            CurrentState        = (PhaseEnum)DBController.GetParameter(ParameterEnum.Phase);
            CurrentWord         = DBController.GetObjectByID<WelnozoTranslate>(DBController.GetParameter(ParameterEnum.LastWord));
            LastUserPlay        = DBController.GetObjectByID<WelnozoTranslate>(DBController.GetParameter(ParameterEnum.LastPlay));
            // A stored 1 means the player has already missed once this round.
            HasTilted           = DBController.GetParameter(ParameterEnum.HasTilted) == 1;
            // Sorted once on load. Later CountOK changes do not reorder the list.
            Words               = DBController.GetCollection<WelnozoTranslate>().OrderBy(t => t.CountOK).ToList();
            GridRemains         = DBController.GetParameter(ParameterEnum.GridRemains);
            Level               = DBController.GetParameter(ParameterEnum.Level);
            PuzzleWords         = DBController.GetParameter(ParameterEnum.PuzzleWords);

            // true rebuilds the cache without raising badges.
            LoadFamilyLevels(true);
            LoadPuzzle();
            LoadBlings();
            // Needs the puzzles loaded by LoadPuzzle just before it.
            GeneratePuzzle();
            // Moves a restored transient phase on, for example Good to NextGame, so a restart does
            // not replay the end of the last round.
            NotificationDone();
            ShouldBling = false;
            BlingScore = 0;
        }

        // Fraction of 2 nums. We don't want the user to know how MUCH remains
        // to level up, so no fractions ;)
        private int GetLevelFraction(FamilyProgress inProgress)
        {
            // An empty family has its goal capped to 0, so it counts as reached from the start.
            if (inProgress.CountOK >= inProgress.CountGoal)
            {
                return 1;
            }
            return 0;
        }

        // Loads the level of the user in every word family, this is a cached value
        // so after loading, then count every word on that family, count how many
        // of them you know and then calculate "the fraction" the user is on that level
        private void LoadFamilyLevels(bool isInit)
        {
            if (FamilyLevels == null || isInit)
            {
                FamilyLevels = new Dictionary<int, FamilyProgress>();
            }
            foreach (WelnozoFamily family in DBController.GetCollection<WelnozoFamily>().OrderBy(t => t.Name))
            {
                if (!FamilyLevels.ContainsKey(family.Id))
                {
                    FamilyLevels.Add(family.Id, new FamilyProgress(family.Id));
                    FamilyLevels[family.Id].Name = family.Name;
                    FamilyLevels[family.Id].CountTotal = DBController.GetCountWithFilters<WelnozoTranslate>("where FamilyId = " + family.Id);
                }
            }
            List<FamilyProgress> list = FamilyLevels.Values.OrderBy(q => q.CountTotal).ToList();
            {
                int levelCount = 11;
                foreach(FamilyProgress progress in list)
                {
                    int fraction = GetLevelFraction(progress);
                    // Goals grow with family size rank: the smallest family needs 55 known words,
                    // the next 60, then 65, and so on. Each goal is capped at the family's word
                    // count, so a family with 30 words needs 30.
                    progress.CountGoal = levelCount * 5;
                    if (progress.CountGoal > progress.CountTotal)
                    {
                        progress.CountGoal = progress.CountTotal;
                    }
                    progress.CountOK = DBController.GetCountWithFilters<WelnozoTranslate>("where FamilyId = " + progress.ID + " and CountOK >= " + kWordKnowConst);
                    int newFraction = GetLevelFraction(progress);
                    // A badge is raised only when a family crosses its goal during play. On init
                    // the fraction is only computed, so loading never shows old badges.
                    if (fraction != newFraction && !isInit)
                    {
                        progress.ShowBadge = true;
                    }
                    levelCount++;
                }
           }
        }

        // Read the file holding puzzle order of parts
        // lines are like this:
        // LEVEL;PUZZLE
        // and PUZZLE is like this
        // word1 word2 word3 word4
        private void LoadPuzzle()
        {
            String puzzleData = setup.ReadPackageFile("db2.csv");
            String [] puzzleSplit = puzzleData.Split('\n');
            List<List<String>> records = puzzleSplit.Select(q => q.Split(';').ToList()).ToList();
            puzzles = new Dictionary<int, List<String>>();
            foreach (List<String> record in records)
            {
                // Only lines with exactly one ';' are used, so blank lines are skipped. The level
                // field must parse as an int, or int.Parse throws. Trim drops a trailing '\r' from
                // the sentence.
                if (record.Count == 2)
                {
                    String ls = record[0];
                    int l = int.Parse(ls);
                    if (!puzzles.ContainsKey(l))
                    {
                        puzzles.Add(l, new List<String>());
                    }
                    puzzles[l].Add(record[1].Trim());
                }
            }
            // Random start in 0 to 9. GeneratePuzzle wraps it by the size of the level.
            currentindex = MyRandomGenerator.Next(10);
        }

        // Load unique sentences for rewarding the user each time she gets
        // enough points. Start from a random one, then every next time,
        // it loads the next sentence
        private void LoadBlings()
        {
            if(MyRandomGenerator == null)
            {
                MyRandomGenerator = new Random();
            }
            String blingData = setup.ReadPackageFile("db3.csv");
            BlingWords = blingData.Split('\n').ToList();
            BlingIndex = MyRandomGenerator.Next(BlingWords.Count);
        }
        public String GetBling()
        {
            // Advances before reading, so the first sentence given is the one after the random
            // start, and no sentence repeats until the list wraps around.
            BlingIndex = (BlingIndex + 1) % BlingWords.Count;
            return BlingWords[BlingIndex];
        }


        // Marks words as known so the families earn their badges
        public void GetBadges()
        {
            // Each pass raises the first word still below 5 to 5, so at most 100 words change.
            // Reloading with isInit false then raises badges for families that crossed their goal.
            for (int i = 0; i < 100; i++)
            {
                WelnozoTranslate t = Words.Where(q => q.CountOK < 5).FirstOrDefault();
                if (t != null)
                {
                    t.CountOK = 5;
                    DBController.Update(t);
                }
            }
            LoadFamilyLevels(false);
        }

        // Creates a new puzzle and stores the current one, it also gets
        // the puzzle for the current level
        private void GeneratePuzzle()
        {
            // Puzzles are taken from the level above the current one and capped at kLastLevel. The
            // file must have entries for keys 1 to kLastLevel, or the lookup throws.
            int level = Math.Min(Level + 1, kLastLevel);
            int maxindex = puzzles[level].Count;
            // currentindex is advanced before use and wrapped by this level's count, so the random
            // start from LoadPuzzle is valid for levels with fewer than ten sentences.
            currentindex = (currentindex + 1) % maxindex;
            // The replaced puzzle is kept so GetPuzzleSolution can still show it after PlayPuzzle
            // has moved on.
            PreviousPuzzle = CurrentPuzzle;
            CurrentPuzzle = puzzles[level][currentindex].Split(' ').ToList();
        }

        // Main game logic rudder, it indicates what is the state of the engine
        // representing the action of the user on the sceen, for example, if
        // the user just gave a right answer, the state would be PhaseEnum.Good
        // but if the user gave a wrong answer then it would be PhaseEnum.Wrong
        public PhaseEnum WhatsNext()
        {
            // At or past kLastLevel the game ends, whatever phase was stored.
            if (Level >= kLastLevel)
            {
                SetPhase(PhaseEnum.TheEnd);
            }
            else if (CurrentState == PhaseEnum.NextGame)
            {
                // Order of priority: a pending badge first, then a puzzle once the pieces cover
                // every word of the sentence, otherwise a new word. Any phase other than NextGame
                // is returned unchanged.
                if (FamilyLevels.Values.Where(q => q.ShowBadge).FirstOrDefault() != null)
                {
                    SetPhase(PhaseEnum.GetBadge);
                }
                else if (GetPuzzlePieces() >= CurrentPuzzle.Count)
                {
                    SetPhase(PhaseEnum.Puzzle);
                }
                else
                {
                    GetNextWord();
                    SetPhase(PhaseEnum.GuessWord);
                }
            }
            return CurrentState;
        }

        // In order to advance in the state machine we need to notify
        // that the platform has finished presenting the user an animation
        // or sound or whatever is being excecuted.
        public void NotificationDone()
        {
            switch (CurrentState)
            {
                case PhaseEnum.GuessWord:
                    // After presenting a guessing screen, every option
                    // of the grid is available again
                    SetGridRemains(0);
                    break;
                case PhaseEnum.Puzzle:
                    // After giving a puzzle to the user, next step are
                    // either good or wrong puzzle screen, so we should
                    // not expect notification for completing the puzzle
                    break;
                case PhaseEnum.Good:
                    // After a good solution, next step are the number
                    // of rounds or next level
                    CurrentState = PhaseEnum.NextGame;
                    break;
                case PhaseEnum.Wrong:
                    // After a wrong solution, the next step is to 
                    // give another chance
                    CurrentState = PhaseEnum.GuessWord;
                    break;
                case PhaseEnum.Hit:
                    // When the user gets the hint, then we need a new
                    // screen to guess the word. It doesn't matter how many
                    // times the user gets a hint, it only changes the 
                    // number of points it will reward when done
                    CurrentState = PhaseEnum.GuessWord;
                    break;
                case PhaseEnum.Solve:
                    // When the user gets the solution, then we need a new
                    // screen to guess the word. It doesn't matter how many
                    // times the user gets a solution, it only changes the 
                    // number of points it will reward when done
                    CurrentState = PhaseEnum.GuessWord;
                    break;
                case PhaseEnum.NextLevel:
                    // When the user solves a puzzle, we need to tell
                    // him/her that she goes to the next level
                    CurrentState = PhaseEnum.NextGame;
                    break;
                case PhaseEnum.WrongPuzzle:
                    // When the user fails a puzzle, we need to tell
                    // her and give her another shot, we should not change
                    // levels but generate another puzzle
                    CurrentState = PhaseEnum.NextGame;
                    break;
                case PhaseEnum.TheEnd:
                    // After giving the user the game is ended note
                    // the platform may show a credits screen or show
                    // the go to beginning button
                    DBController.Instance.ResetScores();
                    // Only scores are reset here. The phase stays TheEnd.
                    break;
                case PhaseEnum.GetBadge:
                    // After letting the user know about the new badge
                    // we should continue with the normal workflow
                    CurrentState = PhaseEnum.NextGame;
                    break;
            }

        }

        // Reset all as a new game had just started, but doesn't show it
        public void Reset()
        {
            DBController.Instance.ResetScores();
            QuickMode = false;
        }

        // Generates the next word to be played
        private void GetNextWord()
        {
            // Points for guessing the word next time
            SetMaxScore(5);
            SetGridRemains(0);
            // There hasn't been a tilt yet this round
            DBController.SetParameter(ParameterEnum.HasTilted, 0);
            HasTilted = false;
            // Picks an index biased towards the start of Words, which is sorted by CountOK, so the
            // least-known words come up more often. d2 lies in [0, Count/100) and d3 in [0, 99],
            // so the product stays below Count - 0.5. For example, with 50 words the largest value
            // is 0.499 * 99 = 49.4, which rounds to 49, the last index. Words must not be empty.
            double d2 = MyRandomGenerator.Next(Words.Count * 10) / 1000.0;
            double d3 = MyRandomGenerator.Next(100);
            WelnozoTranslate next = Words[(int)(Math.Round(d2 * d3))];
            if (CurrentWord == next)
            {
                GetNextWord();
            }
            else
            {
                CurrentWord = next;
                DBController.SetParameter(ParameterEnum.LastWord, CurrentWord.Id);
            }
        }

        // Returns the next word to be played, with all relationships
        // going from Translation to Word and from Word to ArticleVariant
        private WelnozoTranslate GetWord()
        {
            if (CurrentWord == null)
            {
                GetNextWord();
            }
            return CurrentWord;
        }

        // Get the write text for the round, indicating the current state
        // of the state machine
        public Tuple<String, String> GetQuestion()
        {
            if (WhatsNext() == PhaseEnum.GuessWord || WhatsNext() == PhaseEnum.Wrong)
            {
                WelnozoTranslate w = GetWord();
                DBController.GetChildren(w);
                DBController.GetChildren(w.Word);
                DBController.GetChildren(w.Word.Article);
                return new Tuple<string, string>(w.Word.Article.Name, w.Word.Name);
            }
            return new Tuple<string, string>(String.Empty, String.Empty);
        }

        // Returns the write solution to the hit or solve requested by
        // the user indicating what are the in-game phases
        public Tuple<String, String> GetSolution()
        {
            if (WhatsNext() == PhaseEnum.Hit || WhatsNext() == PhaseEnum.Solve)
            {
                WelnozoTranslate w = GetWord();
                DBController.GetChildren(w);
                DBController.GetChildren(w.Translation);
                DBController.GetChildren(w.Word);
                DBController.GetChildren(w.Word.Article);
                return new Tuple<string, string>(w.Word.Name, w.Translation.Name);
            }
            return new Tuple<string, string>(String.Empty, String.Empty);
        }

        public String GetBadge()
        {
            // Clears one family's flag per call. Several pending badges therefore go through the
            // GetBadge phase one at a time.
            FamilyProgress progress = FamilyLevels.Values.Where(q => q.ShowBadge).FirstOrDefault();
            if (progress != null)
            {
                progress.ShowBadge = false;
                return progress.Name;
            }
            return String.Empty;
        }

        public String GetPuzzleSolution()
        {
            String ret = String.Empty;
            String acc = String.Empty;
            if (PreviousPuzzle != null)
            {
                for (int i = 0; i < PreviousPuzzle.Count; i++)
                {
                    // Puts a line break before a word when the current line plus a space and that
                    // word would exceed 15 characters.
                    if (ret.Length + 1 + PreviousPuzzle[i].Length > 15)
                    {
                        if (ret.Length > 0)
                        {
                            ret += "\n";
                        }
                        acc += ret;
                        ret = PreviousPuzzle[i];
                    }
                    else
                    {
                        ret += (ret.Length > 0 ? " " : "") + PreviousPuzzle[i];
                    }
                }
                return acc + ret;
            }
            return String.Empty;
        }

        // Return the grid of images
        public List<List<String>> GetGrid()
        {
            List<List<String>> ret = new List<List<string>>();
            GenerateGrid();
            for (int i = 0; i < Grid.Count; i++)
            {
                ret.Add(new List<string>());
                for (int j = 0; j < Grid[i].Count; j++)
                {
                    // The answer's image is always shown, even when its cell bit is set.
                    if (CheckGridRemains(i, j) || Grid[i][j].Id == CurrentWord.Id)
                    {
                        ret[i].Add(Grid[i][j].Img);
                    }
                    else
                    {
                        ret[i].Add(String.Empty);
                    }
                }
            }
            return ret;
        }

        // Return the last image played by the user
        public String GetLastPlayImg()
        {
            if (LastUserPlay != null)
            {
                return LastUserPlay.Img;
            }
            return null;
        }

        // Return the next image to be played by the user
        public String GetCurrentPlayImg()
        {
            if (CurrentWord != null)
            {
                return CurrentWord.Img;
            }
            return null;
        }

        // Return the last played word for showing the solution
        public String GetLastPlayWord()
        {
            if (LastUserPlay != null)
            {
                DBController.GetChildren(LastUserPlay);
                return LastUserPlay.Word.Name;
            }
            return null;
        }

        // Return the next word to be played for showing the solution, 
        // when the user hits, not when next round is presented
        public String GetCurrentPlayWord()
        {
            if (CurrentWord != null)
            {
                DBController.GetChildren(CurrentWord);
                return CurrentWord.Word.Name;
            }
            return null;
        }

        // Returns the current level
        public int GetLevel()
        {
            // A negative stored level is clamped to 0 and saved.
            if (Level < 0)
            {
                SetLevel(0);
            }
            return Level;
        }

        // Sets a new value for GridRemains
        private void SetGridRemains(int i)
        {
            GridRemains = i;
            DBController.SetParameter(ParameterEnum.GridRemains, i);
        }

        // Unset a possible option from the grid
        private void UpdateGridRemains(int i, int j)
        {
            int bit   = 1;
            // Cell number is row * 3 + column, which gives 0 to 11 for the 4 by 3 grid.
            int cell  = i * 3 + j;
            int mask  = bit << cell;
            SetGridRemains(GridRemains | mask);
        }

        // Check a possible option from the grid
        private bool CheckGridRemains(int i, int j)
        {
            int bit   = 1;
            int cell  = i * 3 + j;
            int mask  = bit << cell;
            // True while the cell's bit is clear, meaning the cell is still an option.
            return ((GridRemains & mask) != mask);
        }

        // When the user taps a word, the parameter "LastUserPlay"
        // is set with that word, we discard it
        public void Play(int i, int j)
        {
            LastUserPlay = Grid[i][j];
            DBController.SetParameter(ParameterEnum.LastPlay, LastUserPlay.Id);
            WelnozoTranslate w = GetWord();
            // 65535 is set only by Solve. It has every bit of the twelve cells set, and here it
            // makes any tapped cell count as the answer.
            if (LastUserPlay.Id == w.Id || GridRemains == 65535)
            {
                SetScore(Score + MaxScore);
                // Only an answer at full value (5, no tilt and no hint) counts towards knowing the
                // word. For example, one wrong tap leaves 4, so the word's CountOK stays
                // unchanged.
                if (MaxScore == 5)
                {
                    if (QuickMode && w.CountOK < kWordKnowConst)
                    {
                        w.CountOK = kWordKnowConst;
                    }
                    else
                    {
                        w.CountOK += 1;
                    }
                    DBController.Update(w);
                    // Family counts are recomputed only when the word has just reached the known
                    // threshold, not on every later right answer.
                    if (w.CountOK == kWordKnowConst)
                    {
                        LoadFamilyLevels(false);
                    }
                }
                SetPhase(PhaseEnum.Good);
            }
            else
            {
                Tilt();
                UpdateGridRemains(i, j);
                SetPhase(PhaseEnum.Wrong);
            }
        }

        // When the user hits, it changes the phase and
        // decreases the number of points for the round
        public void Hit()
        {
            SetPhase(PhaseEnum.Hit);
            // Each hint costs 2 points. SetMaxScore stops the value at zero.
            SetMaxScore(MaxScore - 2);
        }

        // When the user checks the solution, it changes the phase and
        // removes all points. Calling this method makes Play accept
        // any option
        public void Solve()
        {
            SetPhase(PhaseEnum.Solve);
            SetMaxScore(0);
            SetGridRemains(65535);
        }

        // First time user fails it just tilts, next time, it diminishes
        // the points for the round
        private void Tilt()
        {
            // The first wrong tap of a word costs 1 point and each later one costs 2. HasTilted is
            // persisted, so a restart keeps this.
            if (!HasTilted)
            {
                HasTilted = true;
                DBController.SetParameter(ParameterEnum.HasTilted, 1);
                SetMaxScore(MaxScore - 1);
            }
            else
            {
                SetMaxScore(MaxScore - 2);
            }
        }

        // The grid always is the same 12 words with one of those
        // being the right one. If we regenerated the random numbers
        // we could have different words as options, but not everytime
        public void GenerateGrid()
        {
            // Reference comparison. The grid is kept, with its cell positions, for as long as the
            // same word object is being played, so repeated GetGrid calls and Play indices refer
            // to the same cells.
            if (WordInGrid != null && WordInGrid == CurrentWord)
            {
                return;
            }
            Grid = new List<List<WelnozoTranslate>>();
            WordInGrid = CurrentWord;
            List<WelnozoTranslate> words = new List<WelnozoTranslate>();
            bool onlyWordOne = true;
            int sameFamilies = 0;
            for (int j = 0; j < 12; j++)
            {
                WelnozoTranslate t = null;
                if (onlyWordOne)
                {
                    // Each still-open cell takes the answer with chance 1/(12 - j), and the last
                    // cell is forced, so every cell is equally likely (1/12). For example, cell 1
                    // gets it with chance 11/12 * 1/11 = 1/12.
                    if (j == 11 || MyRandomGenerator.Next(12 - j) == 1)
                    {
                        t = CurrentWord;
                    }
                }
                if(t == null)
                {
                    do
                    {
                        bool okFamily = false;
                        // At level L it tries up to L*L + 1 draws to find a word of the answer's
                        // family. Once L same-family words are in the grid, including the answer
                        // itself, any family is accepted. At level 0 the first draw is always
                        // taken.
                        for (int k = 0; k <= Level * Level && !okFamily; k++)
                        {
                            t = Words[MyRandomGenerator.Next(Words.Count)];
                            if (t.FamilyId == WordInGrid.FamilyId || sameFamilies >= Level)
                            {
                                okFamily = true;
                            }
                        }
                    } while (t.Id == CurrentWord.Id || words.Contains(t));
                }
                if (t.Id == CurrentWord.Id)
                {
                    onlyWordOne = false;
                }
                words.Add(t);
                if (t.FamilyId == WordInGrid.FamilyId)
                {
                    sameFamilies++;
                }
            }
            int x = 0, y = 0;
            foreach(WelnozoTranslate t in words)
            {
                if (Grid.Count <= y)
                {
                    Grid.Add(new List<WelnozoTranslate>());
                }
                Grid[y].Add(t);
                x++;
                if (x == 3)
                {
                    x = 0;
                    y++;
                }
            }
        }

        private void SetLevel(int inValue)
        {
            Level = inValue;
            DBController.SetParameter(ParameterEnum.Level, inValue);
        }

        // Get the current score
        public int GetScore()
        {
            return Score;
        }

        private void SetPhase(PhaseEnum inValue)
        {
            CurrentState = inValue;
            DBController.SetParameter(ParameterEnum.Phase, (int)inValue);
        }

        // Change the current score and workout how many points for the puzzle
        private void SetScore(int inValue)
        {
            // In quick mode one point becomes 100 puzzle points, capped at 200. A full answer (5)
            // is therefore worth exactly one puzzle piece.
            int deltaPoints = inValue - Score;
            if (QuickMode)
            {
                deltaPoints *= 100;
                if (deltaPoints > 200)
                {
                    deltaPoints = 200;
                }
            }
            SetPuzzleWords(PuzzleWords + deltaPoints);
            Score = inValue;
            BlingScore += deltaPoints;
            // Blings are only considered on a full-value answer: 5 points, or 200 in quick mode.
            // BlingScore still collects partial points. For example, eight full answers give 40
            // and the ninth gives 45, which is over 43.
            if (deltaPoints == 5 || deltaPoints == 200)
            {
                if (BlingScore > 43)
                {
                    ShouldBling = true;
                    BlingScore = 0;
                }
            }
            DBController.SetParameter(ParameterEnum.Score, inValue);
        }
        public Boolean ShouldIBling()
        {
            if (ShouldBling)
            {
                ShouldBling = false;
                return true;
            }
            return false;
        }

        // Change the points the user has towards the puzzle
        private void SetPuzzleWords(int inValue)
        {
            PuzzleWords = inValue;
            DBController.SetParameter(ParameterEnum.PuzzleWords, inValue);
        }

        // Generate a random puzzle from the complete puzzle of this level
        public List<String> GetPuzzleWords()
        {
            List<String> candidate = new List<string>();
            List<string> candidates = new List<string>();
            candidates.AddRange(CurrentPuzzle);
            while(candidates.Count > 0)
            {
                int random = MyRandomGenerator.Next(candidates.Count);
                candidate.Add(candidates[random]);
                candidates.RemoveAt(random);
            }
            // If the shuffle comes out already in solved order, it shuffles again so the player
            // never gets the answer ready-made.
            if (CheckCorrectOrder(candidate))
            {
                return GetPuzzleWords();
            }
            return candidate;
        }

        // Check if the user got the right puzzle
        private Boolean CheckCorrectOrder(List<String> inSolution)
        {
            if (inSolution.Count != CurrentPuzzle.Count)
            {
                return false;
            }
            for (int i = 0; i < inSolution.Count; i++)
            {
                if (inSolution[i] != CurrentPuzzle[i])
                {
                    return false;
                }
            }
            return true;
        }

        // Evaluate the request from the platform, if signaling a 
        // correct puzzle, change phase, go to next level and reset
        // counter, otherwise just show it as a wrong one, reset counter too
        public void PlayPuzzle(List<String> inSolution)
        {
            // Calls outside the puzzle phase are ignored.
            if (CurrentState == PhaseEnum.Puzzle)
            {
                if (CheckCorrectOrder(inSolution))
                {
                    SetPhase(PhaseEnum.NextLevel);
                    SetLevel(Level + 1);
                }
                else
                {
                    SetPhase(PhaseEnum.WrongPuzzle);
                }
                // Both outcomes spend the collected points and draw a new puzzle. After a right
                // answer, Level is already raised, so the new puzzle comes from the next level.
                SetPuzzleWords(0);
                GeneratePuzzle();
            }
        }

        // Get the number of pieces the user should get
        // when the time is rigth
        public int GetPuzzlePieces()
        {
            if (PuzzleWords > 0 && Level < kLastLevel)
            {
                // Whole pieces earned, for example 650 points give 3. Once the last level is
                // reached this is always 0, so no puzzle phase starts.
                return PuzzleWords / 200;
            }
            return 0;
        }

        // Used to print the levels in the graphs
        public List<FamilyProgress> GetProgress()
        {
            return FamilyLevels.Values.ToList();
        }

        // Sets the points to be won for the round, never below zero
        private void SetMaxScore(int inValue)
        {
            if (inValue < 0)
            {
                inValue = 0;
            }
            MaxScore = inValue;
            DBController.SetParameter(ParameterEnum.MaxScore, inValue);
        }

    }

}
