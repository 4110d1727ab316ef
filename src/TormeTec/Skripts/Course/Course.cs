/*
 * Tracks a race's laps and checkpoints in one instance kept across scene loads. Awake makes the
 * first instance the shared Instance, marks any later copy for destruction, collects Checkpoint
 * components from objects tagged "Checkpoint" and starts at lap 1 of 2. SetCourse later swaps in
 * another checkpoint list and lap limit.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;

namespace TormeTec.Skripts.Course
{
    public class Course : MonoBehaviour
    {
        public static Course Instance { get; private set; }
        
        public int lastLap;
        public TMP_Text timerText;
        public TMP_Text lapText;
        
        /// <summary>
        /// Set when the component object is constructed, before Awake runs.
        /// </summary>
        private readonly DateTime startTime = DateTime.Now;
        
        private Checkpoint[] checkpoints;
        private bool hasFinished;

        private int lap;

        private Checkpoint nextCheckpoint;
        private int nextIndex;

        private void Awake()
        {
            if(Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
            
            checkpoints = GameObject.FindGameObjectsWithTag("Checkpoint")
                .Select(go => go.GetComponent<Checkpoint>()).ToArray();
            
            // Needs at least one object tagged "Checkpoint" in the scene.
            nextCheckpoint = checkpoints[0];
            lap = 1;
            lastLap = 2;
            // Shows the current and final lap, for example "1 / 2".
            lapText.text = lap + " / " + lastLap;
        }
        
        /// <summary>
        /// checkpointArray must hold at least one checkpoint.
        /// </summary>
        public void SetCourse(Checkpoint[] checkpointArray, int highestLap)
        {
            checkpoints = checkpointArray;
            nextCheckpoint = checkpointArray[0];
            nextIndex = 0;
            lap = 1;
            lastLap = highestLap;
            lapText.text = lap + " / " + lastLap;
        }
    }
}
