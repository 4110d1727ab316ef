using UnityEngine;

namespace TormeTec.Skripts.Course
{
    /// <summary>
    /// Marks a checkpoint of the course; Course collects them by the "Checkpoint" tag.
    /// </summary>
    public class Checkpoint : MonoBehaviour
    {
    }
}
