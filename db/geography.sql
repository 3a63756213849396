-- Geography: countries and their states, with the reference rows the address pages list.

CREATE TABLE country (
    code varchar(2) PRIMARY KEY,
    name varchar(50) NOT NULL
);

CREATE TABLE state (
    code varchar(3) NOT NULL,
    countrycode varchar(2) NOT NULL REFERENCES country (code),
    name varchar(50) NOT NULL,
    domesticfl boolean NOT NULL DEFAULT false,
    PRIMARY KEY (countrycode, code)
);

-- Countries.Load: all countries.
CREATE FUNCTION getcountrylistall() RETURNS TABLE (code varchar, name varchar)
LANGUAGE sql STABLE AS $$
    SELECT c.code, c.name FROM country c ORDER BY c.name
$$;

-- States.Load: all states of every country.
CREATE FUNCTION getstates() RETURNS TABLE (code varchar, name varchar, domesticfl boolean)
LANGUAGE sql STABLE AS $$
    SELECT s.code, s.name, s.domesticfl FROM state s ORDER BY s.countrycode, s.name
$$;

-- States.LoadByCountry: the states of one country.
CREATE FUNCTION getstatesbycountrycode(countrycode varchar) RETURNS TABLE (code varchar, name varchar, domesticfl boolean)
LANGUAGE sql STABLE AS $$
    SELECT s.code, s.name, s.domesticfl FROM state s
    WHERE s.countrycode = getstatesbycountrycode.countrycode ORDER BY s.name
$$;

INSERT INTO country (code, name) VALUES
    ('US', 'United States'),
    ('CA', 'Canada'),
    ('MX', 'Mexico'),
    ('GB', 'United Kingdom'),
    ('FR', 'France'),
    ('DE', 'Germany'),
    ('JP', 'Japan'),
    ('AU', 'Australia');

INSERT INTO state (code, countrycode, name, domesticfl) VALUES
    ('AL', 'US', 'Alabama', true),
    ('AK', 'US', 'Alaska', true),
    ('AZ', 'US', 'Arizona', true),
    ('AR', 'US', 'Arkansas', true),
    ('CA', 'US', 'California', true),
    ('CO', 'US', 'Colorado', true),
    ('CT', 'US', 'Connecticut', true),
    ('DE', 'US', 'Delaware', true),
    ('DC', 'US', 'District of Columbia', true),
    ('FL', 'US', 'Florida', true),
    ('GA', 'US', 'Georgia', true),
    ('HI', 'US', 'Hawaii', true),
    ('ID', 'US', 'Idaho', true),
    ('IL', 'US', 'Illinois', true),
    ('IN', 'US', 'Indiana', true),
    ('IA', 'US', 'Iowa', true),
    ('KS', 'US', 'Kansas', true),
    ('KY', 'US', 'Kentucky', true),
    ('LA', 'US', 'Louisiana', true),
    ('ME', 'US', 'Maine', true),
    ('MD', 'US', 'Maryland', true),
    ('MA', 'US', 'Massachusetts', true),
    ('MI', 'US', 'Michigan', true),
    ('MN', 'US', 'Minnesota', true),
    ('MS', 'US', 'Mississippi', true),
    ('MO', 'US', 'Missouri', true),
    ('MT', 'US', 'Montana', true),
    ('NE', 'US', 'Nebraska', true),
    ('NV', 'US', 'Nevada', true),
    ('NH', 'US', 'New Hampshire', true),
    ('NJ', 'US', 'New Jersey', true),
    ('NM', 'US', 'New Mexico', true),
    ('NY', 'US', 'New York', true),
    ('NC', 'US', 'North Carolina', true),
    ('ND', 'US', 'North Dakota', true),
    ('OH', 'US', 'Ohio', true),
    ('OK', 'US', 'Oklahoma', true),
    ('OR', 'US', 'Oregon', true),
    ('PA', 'US', 'Pennsylvania', true),
    ('RI', 'US', 'Rhode Island', true),
    ('SC', 'US', 'South Carolina', true),
    ('SD', 'US', 'South Dakota', true),
    ('TN', 'US', 'Tennessee', true),
    ('TX', 'US', 'Texas', true),
    ('UT', 'US', 'Utah', true),
    ('VT', 'US', 'Vermont', true),
    ('VA', 'US', 'Virginia', true),
    ('WA', 'US', 'Washington', true),
    ('WV', 'US', 'West Virginia', true),
    ('WI', 'US', 'Wisconsin', true),
    ('WY', 'US', 'Wyoming', true),
    ('AB', 'CA', 'Alberta', false),
    ('BC', 'CA', 'British Columbia', false),
    ('MB', 'CA', 'Manitoba', false),
    ('NB', 'CA', 'New Brunswick', false),
    ('NL', 'CA', 'Newfoundland and Labrador', false),
    ('NS', 'CA', 'Nova Scotia', false),
    ('NT', 'CA', 'Northwest Territories', false),
    ('NU', 'CA', 'Nunavut', false),
    ('ON', 'CA', 'Ontario', false),
    ('PE', 'CA', 'Prince Edward Island', false),
    ('QC', 'CA', 'Quebec', false),
    ('SK', 'CA', 'Saskatchewan', false),
    ('YT', 'CA', 'Yukon', false),
    ('AGU', 'MX', 'Aguascalientes', false),
    ('BCN', 'MX', 'Baja California', false),
    ('CMX', 'MX', 'Ciudad de Mexico', false),
    ('JAL', 'MX', 'Jalisco', false),
    ('NLE', 'MX', 'Nuevo Leon', false),
    ('YUC', 'MX', 'Yucatan', false);
