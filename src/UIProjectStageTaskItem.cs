/*
 * Row for one construction task, created by ProjectStage.Build. It shows the task name and sets a
 * done, current or next marker from the plot building's MonoTask whose scriptableObject is this
 * task. It also merges the task's required vehicle types into the owning panel's vehicleTypes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProjectStageTaskItem : MonoBehaviour {

    [Header("Data")]
    public ConstructionTask task;
    public UIPanel panel;
    public Plot plot;

    [Header("Fields")]
    public Text label;

    public GameObject nextTask;
    public GameObject currentTask;
    public GameObject doneTask;

    public void Build()
    {
        label.text = task.taskName;

        // Without a plot or building, all three markers keep whatever state the prefab gave them.
        if(plot != null && plot.building != null)
        {
            foreach(MonoTask monoTask in plot.building.allTasks)
            {
                if(monoTask.scriptableObject == task)
                {
                    // An inactive MonoTask shows the done marker. Otherwise isCurrent chooses the
                    // current marker over the next one.
                    if(!monoTask.IsActive)
                    {
                        currentTask.SetActive(false);
                        nextTask.SetActive(false);
                        doneTask.SetActive(true);
                    }
                    else if(monoTask.isCurrent)
                    {
                        currentTask.SetActive(true);
                        nextTask.SetActive(false);
                        doneTask.SetActive(false);                    
                    }
                    else
                    {
                        currentTask.SetActive(false);
                        nextTask.SetActive(true);
                        doneTask.SetActive(false);                    
                    }
                }
            }
        }

        if(panel != null)
        {
            foreach(ConstructionTask.RequiredVehicleType vehicleType in task.requiredVehicleTypes)
            {
                if(vehicleType.vehicleType == null)
                {
                    continue;
                }
                
                VehicleObject.VehicleLevel vehicleLevel;

                // Only the highest level per type is kept across all tasks. Example: levels 1 then
                // 2 store 2, and a later 1 leaves it at 2.
                if(panel.vehicleTypes.TryGetValue(vehicleType.vehicleType, out vehicleLevel))
                {
                    if(vehicleLevel < vehicleType.vehicleLevel)
                        panel.vehicleTypes[vehicleType.vehicleType] = vehicleType.vehicleLevel;
                }
                else
                {
                    panel.vehicleTypes.Add(vehicleType.vehicleType, vehicleType.vehicleLevel);
                }
            }
        }
    }
}
