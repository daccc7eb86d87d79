/*
 * VR device actions: add or delete.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum VRDeviceActionTypes
    {
        Add, 
        Delete
    }
}
