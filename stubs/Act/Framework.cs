// Stand-in for ACT! (the host program), not ACT! itself: its database of companies, contacts and
// groups, in memory. Each Get... call returns a new list, so a caller may delete while it walks one.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Shared.Collections;

namespace Act.Shared.Collections
{
    public class SortCriteria
    {
    }
}

namespace Act.Framework.Histories
{
    public class HistoryType
    {
    }
}

namespace Act.Framework
{
    public class ActFramework
    {
        public ActFramework() { Companies = new CompanyManager(Contacts); }

        public ContactManager Contacts { get; } = new ContactManager();
        public CompanyManager Companies { get; }
        public GroupManager Groups { get; } = new GroupManager();
    }

    internal class Records<T> : List<T>
    {
        internal T Insert(T record)
        {
            Add(record);
            return record;
        }

        internal void Delete(T record)
        {
            if (!Remove(record)) throw new InvalidOperationException("The record is not in the database.");
        }
    }
}

namespace Act.Framework.Companies
{
    public class Company
    {
        readonly ContactManager contacts;

        internal Company(string name, Company parent, ContactManager contacts)
        {
            Name = name;
            Parent = parent;
            this.contacts = contacts;
        }

        public string Name { get; }
        public Company Parent { get; }

        /// <summary>
        /// The sortCriteria argument is ignored here, so contacts come back in insertion order;
        /// ACT! returns them sorted by the given criteria.
        /// </summary>
        public ContactList GetContacts(SortCriteria[] sortCriteria) =>
            new ContactList(contacts.GetContacts().Where(contact => contact.Company == this));
    }

    public class CompanyList : List<Company>
    {
        public CompanyList(IEnumerable<Company> companies) : base(companies) { }
    }

    public class CompanyManager
    {
        readonly Records<Company> companies = new Records<Company>();
        readonly ContactManager contacts;

        internal CompanyManager(ContactManager contacts) { this.contacts = contacts; }

        public Company CreateCompany(string name, Company parent = null) => companies.Insert(new Company(name, parent, contacts));

        public CompanyList GetCompanies() => new CompanyList(companies);

        /// <summary>
        /// As with contacts, sortCriteria is ignored and sub-companies come back in insertion order
        /// rather than sorted as ACT! returns them.
        /// </summary>
        public CompanyList GetSubCompanies(Company company, SortCriteria[] sortCriteria) =>
            new CompanyList(companies.Where(child => child.Parent == company));

        public void DeleteCompany(Company company) => companies.Delete(company);
    }
}

namespace Act.Framework.Contacts
{
    public class Contact
    {
        internal readonly Dictionary<string, object> Fields = new Dictionary<string, object>();

        internal Contact(Company company, Contact primaryContact)
        {
            Company = company;
            PrimaryContact = primaryContact;
        }

        public Company Company { get; }
        public Contact PrimaryContact { get; }

        public object this[string field]
        {
            get { return Fields.TryGetValue(field, out object value) ? value : null; }
            set { Fields[field] = value; }
        }
    }

    public class ContactList : List<Contact>
    {
        public ContactList(IEnumerable<Contact> contacts) : base(contacts) { }
    }

    public class ContactFieldDescriptor
    {
        internal ContactFieldDescriptor(string displayName) { DisplayName = displayName; }

        public string DisplayName { get; }

        public object GetValue(Contact contact) => contact[DisplayName];
    }

    public class ContactManager
    {
        readonly Records<Contact> contacts = new Records<Contact>();

        public Contact CreateContact(Company company = null, Contact primaryContact = null) =>
            contacts.Insert(new Contact(company, primaryContact));

        public ContactList GetContacts() => new ContactList(contacts);

        public ContactList GetSecondaryContacts(SortCriteria[] sortCriteria, Contact contact) =>
            new ContactList(contacts.Where(secondary => secondary.PrimaryContact == contact));

        // A descriptor for each field that a contact in the database holds.
        public ContactFieldDescriptor[] GetContactFieldDescriptors() =>
            contacts.SelectMany(contact => contact.Fields.Keys).Distinct().Select(name => new ContactFieldDescriptor(name)).ToArray();

        public void DeleteContact(Contact contact) => contacts.Delete(contact);
    }
}

namespace Act.Framework.Groups
{
    public class Group
    {
        internal Group(string name, Group parent)
        {
            Name = name;
            Parent = parent;
        }

        public string Name { get; }
        public Group Parent { get; }
    }

    public class GroupList : List<Group>
    {
        public GroupList(IEnumerable<Group> groups) : base(groups) { }
    }

    public class GroupManager
    {
        readonly Records<Group> groups = new Records<Group>();

        public Group CreateGroup(string name, Group parent = null) => groups.Insert(new Group(name, parent));

        public GroupList GetGroups() => new GroupList(groups);

        /// <summary>
        /// sortCriteria is ignored here too, so sub-groups keep insertion order instead of the
        /// sorted order ACT! gives.
        /// </summary>
        public GroupList GetSubGroups(Group group, SortCriteria[] sortCriteria) => new GroupList(groups.Where(child => child.Parent == group));

        public void DeleteGroup(Group group) => groups.Delete(group);
    }
}
