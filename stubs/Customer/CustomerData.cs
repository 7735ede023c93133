// Stand-in for the customer information library: guest records (name, locations, phones, vehicles), the provider that stores them (kept on this workstation, in memory and in Output/Guests.json), and the view-model bases its screens use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Simphony.Customer.Data
{
    public class PersonName
    {
        public string First { get; set; }

        public string Last { get; set; }
    }

    public class Address
    {
        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string Building { get; set; }

        public string FloorLevel { get; set; }

        public string City { get; set; }

        public string StateProvince { get; set; }

        public string PostalCode { get; set; }

        public string CountryRegion { get; set; }
    }

    public class Location
    {
        public Location()
        {
            Address = new Address();
        }

        public Address Address { get; set; }

        public string Notes { get; set; }
    }

    public class Phone
    {
        public string PhoneNumber { get; set; }
    }

    public class Vehicle
    {
        public string Description { get; set; }

        public string LicensePlate { get; set; }
    }

    /// <summary>A guest: name, locations, phones, e-mail addresses and vehicles. ProviderId is empty until a provider stores it.</summary>
    public class Person
    {
        public Person()
        {
            Name = new PersonName();
            Locations = new List<Location>();
            Phones = new List<Phone>();
            Emails = new List<EmailAddress>();
            Vehicles = new List<Vehicle>();
        }

        public string ProviderId { get; set; }

        public PersonName Name { get; set; }

        public List<Location> Locations { get; private set; }

        public List<Phone> Phones { get; private set; }

        public List<EmailAddress> Emails { get; private set; }

        public List<Vehicle> Vehicles { get; private set; }
    }

    /// <summary>The short form of a guest found by a search.</summary>
    public class PersonSummary
    {
        private readonly Person m_Person;

        public PersonSummary(Person person)
        {
            m_Person = person;
            ProviderId = person.ProviderId;
            FirstName = person.Name.First;
            LastName = person.Name.Last;
            Phone = person.Phones.Select(p => p.PhoneNumber).FirstOrDefault();
            Email = person.Emails.Select(e => e.Address).FirstOrDefault();
        }

        public string ProviderId { get; private set; }

        public string FirstName { get; private set; }

        public string LastName { get; private set; }

        public string Phone { get; private set; }

        public string Email { get; private set; }

        /// <summary>The full record of the guest.</summary>
        public Person GetDetails()
        {
            return m_Person;
        }
    }

    /// <summary>How many addresses, phones and vehicles a provider keeps per guest.</summary>
    public class ProviderMetadata
    {
        public int AddressCount { get; set; }

        public int PhoneCount { get; set; }

        public int VehicleCount { get; set; }
    }

    public interface ICustomerInformationProvider
    {
        ProviderMetadata Metadata { get; }

        /// <summary>Stores the guest and returns the stored record (with its ProviderId).</summary>
        Person Set(object context, Person person);

        /// <summary>The guests kept whose phone, names, address and e-mail begin with those given (case ignored); a blank one is not searched on.</summary>
        List<PersonSummary> Search(object context, string phone, string firstName, string lastName, string address, string email);
    }

    /// <summary>Keeps guests on this workstation, keyed by ProviderId: in memory and in Output/Guests.json (read back when made).</summary>
    public class LocalCustomerInformationProvider : ICustomerInformationProvider
    {
        private readonly Dictionary<string, Person> m_People = new Dictionary<string, Person>();
        private int m_NextId = 1;

        public LocalCustomerInformationProvider()
        {
            Metadata = new ProviderMetadata { AddressCount = 3, PhoneCount = 3, VehicleCount = 3 };
            if (System.IO.File.Exists(GuestsFile))
            {
                foreach (Person person in Newtonsoft.Json.JsonConvert.DeserializeObject<List<Person>>(System.IO.File.ReadAllText(GuestsFile)) ?? new List<Person>())
                {
                    m_People[person.ProviderId] = person;
                    int id;
                    if (int.TryParse(person.ProviderId, out id))
                    {
                        m_NextId = Math.Max(m_NextId, id + 1);
                    }
                }
            }
        }

        private static string GuestsFile
        {
            get { return System.IO.Path.Combine(Elmetor.TotalsPosting.CheckAndPostingService.OutputFolder, "Guests.json"); }
        }

        public ProviderMetadata Metadata { get; private set; }

        public Person Set(object context, Person person)
        {
            lock (m_People)
            {
                if (string.IsNullOrEmpty(person.ProviderId))
                {
                    person.ProviderId = (m_NextId++).ToString();
                }
                m_People[person.ProviderId] = person;
                System.IO.File.WriteAllText(GuestsFile, Newtonsoft.Json.JsonConvert.SerializeObject(m_People.Values.ToList(), Newtonsoft.Json.Formatting.Indented));
                return person;
            }
        }

        public List<PersonSummary> Search(object context, string phone, string firstName, string lastName, string address, string email)
        {
            lock (m_People)
            {
                return m_People.Values.Where(p => Matches(phone, p.Phones.Select(ph => ph.PhoneNumber))
                        && Matches(firstName, new[] { p.Name.First })
                        && Matches(lastName, new[] { p.Name.Last })
                        && Matches(address, p.Locations.Select(l => l.Address.AddressLine1))
                        && Matches(email, p.Emails.Select(e => e.Address)))
                    .Select(p => new PersonSummary(p)).ToList();
            }
        }

        private static bool Matches(string wanted, IEnumerable<string> values)
        {
            return string.IsNullOrWhiteSpace(wanted)
                || values.Any(v => v != null && v.StartsWith(wanted.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>Base of view models: raises PropertyChanged when SetProperty changes a value.</summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>Base of bindable items: raises PropertyChanged when SetProperty changes a value.</summary>
    public abstract class BindableBase : BaseViewModel
    {
    }

    /// <summary>One labelled entry field of a search form.</summary>
    public class ValueEntryItem : BindableBase
    {
        private string m_Entry;

        public string LabelText { get; set; }

        public string Entry
        {
            get { return m_Entry; }
            set { SetProperty(ref m_Entry, value); }
        }

        public ICommand EntryChangedCommand { get; set; }

        public ICommand GotFocusCommand { get; set; }
    }
}
