/*
 * Walks a branching story text line by line to test that every path reaches an ending. Start
 * splits the story into lines, classifies each one with DecideTypeOfLine, and tracks whether the
 * walker is inside a chapter or a button section. It follows '->' jumps and picks question answers
 * and button options at random. Visited lines are marked in PlayerPrefs, and a walk stops after
 * 2000 revisits. A walk that reaches '+GameOver+' or '+EndOfStory+' counts as good, clears
 * PlayerPrefs and, below 100 good runs, spawns a fresh robot that carries the counters and lines;
 * a rule break or running off the end counts as bad and ends the chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoopFinderRobot : MonoBehaviour {

    /// <summary>
    /// Length of _storyByLines after the '\n' split; it also bounds the walk.
    /// </summary>
    public int _numberOfLinesInStory;
    public string[] _storyByLines;
    public int _currentLine = 1;

    /// <summary>
    /// Class of the current line as set by DecideTypeOfLine: Chapter, Button, GoodTest,
    /// GoToChapter, Empty or Other.
    /// </summary>
    public string typeOfLine;

    public bool badTest = false;

    /// <summary>
    /// Runs that reached an ending; it is copied to each spawned robot, so it counts across the
    /// whole chain and caps it at 100.
    /// </summary>
    public int GOOD_TESTS;
    public int BAD_TESTS;

    /// <summary>
    /// Section state: first* stays true until the first section of that kind opens, start* is true
    /// while one is open, and end* becomes true after a jump or an ending closes it. A later
    /// section may only open once the previous one has ended.
    /// </summary>
    public bool firstChapter;
    public bool startChapter;
    public bool endChapter;

    public bool firstButton;
    public bool startButton;
    public bool endButton;

    /// <summary>
    /// Lines reached again within this run; at 2000 the walk stops as a likely loop.
    /// </summary>
    public int duplicateNumbers;

    public Transform robotLoopFinderPrefab;



    public void Start()
    { 

        // Start returns void and does not yield on this coroutine, so the walk below runs in the
        // same frame.
        StartCoroutine(DelayedStart());


        Debug.Log("Robot started");

        // A respawned robot arrives with GOOD_TESTS above zero and the lines already copied in, so
        // only the first robot splits the text asset.
        if (GM.gm.tm.textfileStory1 != null && GOOD_TESTS == 0)
        {
            _storyByLines = GM.gm.tm.textfileStory1.text.Split('\n');
            _numberOfLinesInStory = _storyByLines.Length;
        }


        // The walk increments before it reads, so the first line classified is index 2.
        _currentLine = 1;

        firstChapter = true;
        startChapter = false;

        firstButton = true;
        startButton = false;

        badTest = false;



        while (_currentLine <= _numberOfLinesInStory)
        {
            // Jumps leave the index one before their target, so this step lands on the target
            // heading.
            _currentLine++;
            if (_currentLine <= 0)
            {
                _currentLine = 1;
            }


            // Each visited line gets a key of the form SAVEDLINE_ROBOT_<index>; finding that mark
            // again means the path has come back to this line.
            if (PlayerPrefs.GetInt("SAVEDLINE_ROBOT_" + _currentLine) == 1)
            {
                Debug.Log("Duplicate line: " + _currentLine);
                duplicateNumbers++;
            }


            // After 2000 revisits the walk stops as stuck in a loop, and it is counted neither as
            // good nor as bad.
            if(duplicateNumbers >= 2000)
            {
                Debug.Log("High number of duplicates");
                break;
            }

            PlayerPrefs.SetInt("SAVEDLINE_ROBOT_" + _currentLine, 1);

            


            // typeOfLine still holds the previous line's class here, so after the GoodTest case
            // the walk ends on the next pass.
            if(typeOfLine == "GoodTest")
            {
                break;
            }


            // A path that runs past the last line has met no ending.
            if (_currentLine >= _numberOfLinesInStory)
            {
                badTest = true;
                BAD_TESTS++;
                Debug.Log("Story ended without an ending. Bad test count: " + BAD_TESTS + ", at: " + _currentLine);
                break;
            }

            DecideTypeOfLine();

            switch (typeOfLine)
            {
                case "Chapter":




                    // A later chapter may open only after a jump has ended the previous section;
                    // otherwise the run is bad. The first chapter needs no earlier end.
                    if(!firstChapter && endChapter && !startChapter)
                    {
                        startChapter = true;
                        endChapter = false;
                    }
                    else if(!firstChapter)
                    {
                        badTest = true;
                        Debug.Log("Chapter came after Chapter without Go to Chapter");
                        break;
                    }

                    if (firstChapter)
                    {
                        startChapter = true;
                        endChapter = false;

                        firstChapter = false;
                    }



                    break;  

                case "Button":


                    // Same rule as for chapters; opening a button section also takes one of its
                    // options at once through ButtonSectionCheck.
                    if (!firstButton && endButton && !startButton)
                    {
                        startButton = true;
                        endButton = false;

                        ButtonSectionCheck();

                    }
                    else if (!firstButton)
                    {
                        badTest = true;
                        Debug.Log("Button adter Button");
                        break;
                        
                    }

                    if (firstButton)
                    {
                        startButton = true;
                        endButton = false;

                        firstButton = false;

                        ButtonSectionCheck();
                    }

                  






                    break;
                    

                case "GoodTest":


                    GOOD_TESTS++;


            

                    startChapter = false;
                    endChapter = true;

                    startButton = false;
                    endButton = true;



                    Debug.Log("Good test");

                    // Example: the 100th good run leaves GOOD_TESTS at 100, so no new robot spawns
                    // and the chain ends. DeleteAll clears every PlayerPrefs key, not only the
                    // visit marks, so the next run starts with no lines visited.
                    if (GOOD_TESTS < 100)
                    {
                        PlayerPrefs.DeleteAll();


                        // The new robot spawns after 1 s and this component is destroyed after 1.1
                        // s, so the counters are copied before this component goes away.
                        StartCoroutine(InstantiateNewRobot());
                        StartCoroutine(DestroyCurrentRobot());
                    }

                    break;


                case "GoToChapter":


                    // Peek at the next line: two '->' lines in a row form a question with two
                    // answers, which HandleQuestion resolves.
                    _currentLine++;
                    DecideTypeOfLine();
                    _currentLine--;


                    if(typeOfLine == "GoToChapter")
                    {

                        HandleQuestion();
                        break;

                    }



                     // A jump closes the open section. Afterwards the index steps back one so the
                     // loop's increment lands on the target heading, which is then handled as a
                     // new Chapter or Button. Example: a target '%X' at index 40 leaves 39, then
                     // 40 on the next pass.
                     if (startChapter || startButton)
                    {
                        startChapter = false;
                        endChapter = true;

                        startButton = false;
                        endButton = true;

                        JumpToChapter();

                        CheckIfLineIsChapter();

                        _currentLine--;
                    }
                     else
                    {
                        badTest = true;
                        Debug.Log("Go to chapter came when Player was not inside Button or Chapter");
                    }

                    break;


                case "Other":


                    break;


                case "Empty":


                    break;

            }


            // A rule break ends the walk here and is counted once; no new robot spawns after a bad
            // run.
            if (badTest)
            {
                BAD_TESTS++;

                Debug.Log("Bad test count: " + BAD_TESTS + ", at: " + _currentLine);
                break;
            }



        }



    }





    /// <summary>
    /// Classifies the line at _currentLine and leaves the index where it was. A '%' line is a
    /// Button heading if the line after it starts with '&amp;', and a Chapter heading otherwise.
    /// The checks run in order, so a line is Empty only if no prefix matched.
    /// </summary>
    public void DecideTypeOfLine()
    {
        if (_storyByLines[_currentLine].StartsWith("%"))
        {
            _currentLine++;
            if (_storyByLines[_currentLine].StartsWith("&"))
            {
                typeOfLine = "Button";
                
            }
            else
            {
                typeOfLine = "Chapter";
                


            }
            _currentLine--;
        }
        else if (_storyByLines[_currentLine].StartsWith("+GameOver+") || _storyByLines[_currentLine].StartsWith("+EndOfStory+"))
        {
            typeOfLine = "GoodTest";
        }
        else if (_storyByLines[_currentLine].StartsWith("->"))
        {
            typeOfLine = "GoToChapter";
        }
        else if (string.IsNullOrEmpty(_storyByLines[_currentLine]))
        {
            typeOfLine = "Empty";
        }
        else
        {
            typeOfLine = "Other";
        }
    }

    /// <summary>
    /// Takes the text after the first '&gt;' of a line such as '-&gt;Intro' and moves to the first
    /// line equal to '%Intro' as a whole, trailing characters included. Array.IndexOf gives -1 when
    /// no line matches, and CheckIfLineIsChapter reports that.
    /// </summary>
    public void JumpToChapter()
    {
        string[] jumpLineParts = _storyByLines[_currentLine].Split('>');

        string chapter = jumpLineParts[1];


        string searchingFor = "%" + chapter;


        int index = System.Array.IndexOf( _storyByLines, searchingFor);
        _currentLine = index;

    }

    /// <summary>
    /// Checks that a jump landed on a line DecideTypeOfLine calls Chapter or Button; it sets
    /// badTest if the line is anything else or the target was not found.
    /// </summary>
    public void CheckIfLineIsChapter()
    {
        if (_currentLine < 0)
        {
            badTest = true;
            Debug.Log("After go to chapter the defined chapter is not in the story");
            return;
        }

        DecideTypeOfLine();

        if(typeOfLine == "Chapter")
        {

        }
        else if (typeOfLine == "Button")
        {

        }
        else
        {
            badTest = true;
            Debug.Log("After go to chapter the defined line is not chapter or button at: " + _currentLine);
        }
    }


    /// <summary>
    /// Picks one of a button section's two options at random, since Random.Range with int bounds
    /// returns 0 or 1: the '-&gt;' line two or four lines below the '%' heading. Unlike the
    /// GoToChapter case, the index is not stepped back after the jump, so the walk resumes on the
    /// line after the target heading.
    /// </summary>
    public void ButtonSectionCheck()
    {


        int random = Random.Range(0, 2);

        if (random == 0)
        {

            _currentLine = _currentLine + 2;
            DecideTypeOfLine();
            
            if(typeOfLine == "GoToChapter")
            {
                JumpToChapter();
                CheckIfLineIsChapter();
            }
            else
            {
                badTest = true;
                Debug.Log("Something is messed up inside button, at: " + _currentLine);
                return;
            }
            
                

        }
        else if (random == 1)
        {
            _currentLine = _currentLine + 4;
            DecideTypeOfLine();

            if (typeOfLine == "GoToChapter")
            {
                JumpToChapter();
                CheckIfLineIsChapter();
            }
            else
            {
                badTest = true;
                Debug.Log("Something is messed up inside button, at: " + _currentLine);
                return;
            }
        }

        
    }

    /// <summary>
    /// Picks one of a question's two consecutive '-&gt;' lines at random: answer 1 is the current
    /// line and answer 2 is the next one. Either answer is followed as in the GoToChapter case,
    /// stepping back one so the target heading is read next.
    /// </summary>
    public void HandleQuestion()
    {

        int random = Random.Range(0, 2);

        if (random == 0)
        {
            Debug.Log("Question Answer1, : " + _currentLine);

            if (startChapter || startButton)
            {
                startChapter = false;
                endChapter = true;

                startButton = false;
                endButton = true;

                JumpToChapter();

                CheckIfLineIsChapter();

                _currentLine--;
            }
            else
            {
                badTest = true;
                Debug.Log("From Question Option 1 Go to chapter came when Player was not inside Button or Chapter");
            }
        }
        else if (random == 1)
        {

            _currentLine++;
            DecideTypeOfLine();

            Debug.Log("Question Answer2, : " + _currentLine);

            if (startChapter || startButton)
            {
                startChapter = false;
                endChapter = true;

                startButton = false;
                endButton = true;

                JumpToChapter();

                CheckIfLineIsChapter();

                _currentLine--;
            }
            else
            {
                badTest = true;
                Debug.Log("From Question Option 2 Go to chapter came when Player was not inside Button or Chapter");
            }
            
        }

    }

    /// <summary>
    /// Waits one second, then creates a robot from the Resources prefab RobotLoopFinder and gives
    /// it the good-test count, the lines and their count. Its Start runs after these fields are
    /// set, so it skips reloading the text.
    /// </summary>
    IEnumerator InstantiateNewRobot()
    {

        yield return new WaitForSeconds(1.0f);

        GameObject robot = Instantiate(Resources.Load("RobotLoopFinder")) as GameObject;


        

        robot.GetComponent<LoopFinderRobot>().GOOD_TESTS = GOOD_TESTS ;

        robot.GetComponent<LoopFinderRobot>()._storyByLines = _storyByLines;

        robot.GetComponent<LoopFinderRobot>()._currentLine = 1;

        robot.GetComponent<LoopFinderRobot>()._numberOfLinesInStory = _numberOfLinesInStory;

    }

    /// <summary>
    /// Destroy(this) removes only this component; the GameObject stays in the scene.
    /// </summary>
    IEnumerator DestroyCurrentRobot()
    {
        yield return new WaitForSeconds(1.1f);

        Destroy(this);
    }

    IEnumerator DelayedStart()
    {
        yield return new WaitForSeconds(1.0f);


    }
}
