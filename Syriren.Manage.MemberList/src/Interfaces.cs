/*
 * Declares two contracts: a member list bound to an account controller under an id, and a picker
 * exposing selection mode, selected members, item source, popup state and a selection event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Syriren.Manage.MemberList
{
    public interface IMemberList
    {
        void BindAccountController(Syriren.Domain.Coree.IAccountController ac, string id);
    }

    public interface IPeerPicker
    {
        PeerPickerSelectionMode SelectionMode { get; set; }
        List<Member> SelectedMembers { get; }
        Member SelectedMember { get; }
        IEnumerable<Member> ItemsSource { get; set; }

        bool IsPopOpen { get; set; }

        event EventHandler OnSelected;
    }
}
