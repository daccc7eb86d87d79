/*
 * Paid game entry identified by a list of Guids rather than a single ID. It also has new and
 * featured flags plus a DoubleLable string and a DoubleValue number.
 */
using System;
using System.Collections.Generic;

namespace MelraZo.Interfaces.Deals.Modes
{
    public class PaidGame
    {
        private List<Guid> _gmsIDEx = new List<Guid>();
        public List<Guid> GMSIDEx
        {
            get { return _gmsIDEx; }
        }

        private bool _isNew;
        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; }
        }

        private bool _isFeatured;
        public bool IsFeatured
        {
            get { return _isFeatured; }
            set { _isFeatured = value; }
        }

        private string _doubleLable;
        public string DoubleLable
        {
            get { return _doubleLable; }
            set { _doubleLable = value; }
        }

        private double _doubleValue;
        public double DoubleValue
        {
            get { return _doubleValue; }
            set { _doubleValue = value; }
        }

        /// <summary>
        /// Searches GMSIDEx linearly, so the cost grows with its length. An empty list, or a Guid
        /// that is not in it, returns false.
        /// </summary>
        public bool ContainsID(Guid id)
        {
            if (_gmsIDEx == null)
            {
                return false;
            }
            return _gmsIDEx.Contains(id);
        }
    }
}
