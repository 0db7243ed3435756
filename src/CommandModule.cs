/*
 * Defines a serializable command module that ties an id to a target system, with a one-way
 * identified flag. It also defines a panel slot that describes a position, an expected system, a
 * key and the installed module. Properties with internal setters can be assigned only from within
 * this assembly.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CosmicIntern
{
    [Serializable]
    public sealed class CommandModule
    {
        [SerializeField] int moduleId;
        [SerializeField] SystemId targetSystem;

        public int Id => moduleId;
        public SystemId TargetSystem => targetSystem;
        /// <summary>
        /// An auto-property with no serialized field, so Unity does not save it; it starts false
        /// and only Identify sets it true.
        /// </summary>
        public bool Identified { get; private set; }

        public CommandModule(int id, SystemId target)
        {
            moduleId = id;
            targetSystem = target;
        }

        public void Identify() => Identified = true;
    }

    [Serializable]
    public sealed class PanelSlot
    {
        public int Index { get; internal set; }
        public SystemId expectedSystem;
        public Key KeyboardKey { get; internal set; }
        public CommandModule InstalledModule { get; internal set; }
    }
}
