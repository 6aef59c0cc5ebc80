/*
 * Assigns each task type in the current task to a fixed panel node, in order, so text updates and
 * fly-to positions can be looked up by type. Init deactivates every node, then fills them in task
 * order. Tasks beyond the node count get no node, so RefreshText and GetTargetPos ignore them.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskPanelController : MonoBehaviour {

    [SerializeField] private TaskPanelNode[] nodes;

    private Dictionary<TaskType, int> _indexes;

    [SerializeField] private Vector3 centerPosition;
    [SerializeField] private Vector3 leftPosition;

    public void Init(TaskData currentTask) {
        int count = 0;
        _indexes = new Dictionary<TaskType, int>();
        foreach (var node in nodes) {
            node.Deactivate();
        }
        foreach (var task in currentTask.Tasks) {
            if (count < nodes.Length) {
                nodes[count].Init(task.Key, task.Value);
                _indexes.Add(task.Key, count);                
            }
            count++;
        }
    }

    private void ChangeNodePos(Transform nT,int xPos) {
        nT.localPosition = new Vector3(xPos,nT.localPosition.y,nT.localPosition.z);
    }

    public void RefreshText(TaskType type, int value) {
        if (_indexes.ContainsKey(type)) {
            nodes[_indexes[type]].RefreshText(value);
        }
    }

    public Vector3 GetTargetPos(TaskType type) {
        Vector3 result = Vector3.zero;
        if (_indexes.ContainsKey(type)) {
            return nodes[_indexes[type]].GetPos();
        }
        // A type with no node returns Vector3.zero.
        return result;
    }

    public void ReportActionEnabled(bool isActionEnabled) {
        // The argument is not used. Every node, inactive ones included, re-caches its current
        // position.
        foreach (var node in nodes) {
            node.RefreshPos();
        }
    }
}
