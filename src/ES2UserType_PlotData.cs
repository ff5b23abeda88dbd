/*
 * Serializes PlotData for ES2 as a positional stream. Asset references are stored by name and
 * restored with Resources.Load from fixed folders, trying a second folder when the first yields
 * nothing. The large progress block is written only for an owned, unfinished plot that has a
 * project or quest project. Read decides whether to expect that block from the flags and names it
 * has just read, so both sides must agree on that test and on the order and type of every value.
 * resetDate and deadline close every record.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class ES2UserType_PlotData : ES2Type
{
	public ES2UserType_PlotData () : base (typeof (PlotData))
	{
	}

	public override void Write (object obj, ES2Writer writer)
	{
		PlotData data = (PlotData)obj;
        writer.Write (data.owned);
        writer.Write (data.finishedBuilding);
        // Names are stored rather than references, so an asset that is renamed or moved out of the
        // Resources folders below is not found on load.
        writer.Write (data.plotObject != null ? data.plotObject.name : string.Empty);
        writer.Write (data.project != null ? data.project.name: string.Empty);
        writer.Write (data.qProject != null ? data.qProject.name : string.Empty);

        // Example: an owned, unfinished plot with a project writes the five header values, the
        // whole block, then the two longs. An unowned plot writes only the header and the two
        // longs.
        if (data.finishedBuilding == false && data.owned == true)
        {
            if (data.project != null || data.qProject != null)
            {
                writer.Write(data.currentTask != null ? data.currentTask.name: string.Empty);
                // Each type here must match its read: currentTaskQueue is a byte, amountToRoll a
                // ushort, and constructionID an int.
                writer.Write (data.currentTaskQueue);
                writer.Write<float> (data.groundVerts);

                writer.Write (data.amountOfDirtDug);
                writer.Write (data.amountOfDirtDelivered);
                writer.Write<float> (data.concreteVerts); //For some reason Dump cannot handle nullable floats in List which are empty, thus we to add them before any [possible] floats

                writer.Write<string> (data.snappable);
                writer.Write<string> (data.unsnapped);
                writer.Write<Vector3>(data.unsnappedPos);
                writer.Write<Quaternion>(data.unsnappedRot);
                writer.Write<string> (data.visibleWalls);

                writer.Write (data.constructionID);
                writer.Write<byte, byte> (data.bricksDict);
                writer.Write (data.deliveredBricks);
                writer.Write<float> (data.bulldozingGroundVerts);
                writer.Write<int> (data.productsDeliveredToRoof);

                writer.Write (data.amountToRoll);
                writer.Write (data.skillDigging);
                writer.Write (data.skillTransporting);
                writer.Write (data.skillRolling);
                writer.Write (data.skillPickingUp);
                writer.Write (data.skillCementFilling);

                writer.Write (data.skipsUsed);
                writer.Write (data.currentPhaseCementUsed);
                // Creating missing stats guarantees the reader finds a BuildingStats where it
                // expects one. This also sets stats on the PlotData being saved.
                if (data.stats == null) { data.stats = new BuildingStats(); }
                writer.Write<BuildingStats>(data.stats);
                writer.Write (data.staticVehicleConnected);
                writer.Write(data.craneDelivered);
            }
        }
        // Written for every plot, whether or not the block was written, and read back as long.
        writer.Write(data.resetDate);
        writer.Write(data.deadline);
    }

    public override object Read (ES2Reader reader)
	{
		PlotData data = new PlotData ();
		Read (reader, data);
		return data;
	}

	public override void Read (ES2Reader reader, object c)
	{
		PlotData data = (PlotData)c;

        data.owned = reader.Read<bool>();
        data.finishedBuilding = reader.Read<bool>();

        string plotName = reader.Read<string>();
        // Plots are looked up in ScriptableObjects/Plots first, then in its SpecialBuildingSO
        // subfolder.
        data.plotObject = Resources.Load<PlotObject>("ScriptableObjects/Plots/" + plotName); //Load it from resources instead of static variable
        if (data.plotObject == null)
        {
            //Tutorial plot
            data.plotObject = Resources.Load<PlotObject>("ScriptableObjects/Plots/SpecialBuildingSO/" + plotName);
        }

        string projectName = reader.Read<string>(); //Load it from resources instead of static variable
        data.project = Resources.Load<BuildingProject>("ScriptableObjects/BuildingProjects/" + projectName);
        if (data.project == null)
        {
            //Tutorial project
            data.project = Resources.Load<BuildingProject>("ScriptableObjects/BuildingProjects/SpecialBuildings/" + projectName);
        }


        //Quests
        string qProjectName = reader.Read<string>();
        // Quest projects have no fallback folder, so a missing asset leaves qProject null.
        data.qProject = Resources.Load<QuestProject>("ScriptableObjects/AdditionalQuests/" + qProjectName);
        // The test uses the names as written, not the assets just loaded, so the block is read
        // whenever it was written, even if neither the project nor the quest project loads.
        if (data.finishedBuilding == false && data.owned == true)
        {
            if (!string.IsNullOrEmpty(projectName) || !string.IsNullOrEmpty(qProjectName))
            {
                string taskName = reader.Read<string>();
                // The Building folder is searched before the Delivery folder, so a task name
                // present in both resolves to the Building asset.
                data.currentTask = Resources.Load<ConstructionTask>("ConstructionTasks/Building/" + taskName);
                if(data.currentTask == null)
                {
                    data.currentTask = Resources.Load<ConstructionTask>("ConstructionTasks/Delivery/" + taskName);
                }
                data.currentTaskQueue = reader.Read<byte>();
                data.groundVerts = reader.ReadArray<float>();

                data.amountOfDirtDug = reader.Read<float>();
                data.amountOfDirtDelivered = reader.Read<float>();

                data.concreteVerts = reader.ReadArray<float>();

                data.snappable = reader.ReadArray<string>();
                data.unsnapped = reader.ReadArray<string>();
                data.unsnappedPos = reader.ReadArray<Vector3>();
                data.unsnappedRot = reader.ReadArray<Quaternion>();

                data.visibleWalls = reader.ReadArray<string>();

                data.constructionID = reader.Read<int>();
                data.bricksDict = reader.ReadDictionary<byte, byte>();
                data.deliveredBricks = reader.Read<float>();
                data.bulldozingGroundVerts = reader.ReadArray<float>();
                data.productsDeliveredToRoof = reader.ReadArray<int>();

                data.amountToRoll = reader.Read<ushort>();
                data.skillDigging = reader.Read<int>();
                data.skillTransporting = reader.Read<int>();
                data.skillRolling = reader.Read<int>();
                data.skillPickingUp = reader.Read<int>();
                data.skillCementFilling = reader.Read<int>();

                data.skipsUsed = reader.Read<int>();
                data.currentPhaseCementUsed = reader.Read<float>();
                // Goes through the BuildingStats ES2 type, which consumes its seven values in its
                // own order.
                data.stats = reader.Read<BuildingStats>();
                data.staticVehicleConnected = reader.Read<string>();
                data.craneDelivered = reader.Read<bool>();
            }
        }
        data.resetDate = reader.Read<long>();
        data.deadline = reader.Read<long>();
    }
}
