// Loads the partials, posts the forms and buttons as JSON to the controller's functions, and fills
// what the views leave to the client (the units of each page, the sensor values, the update notice).
function post(url, data) {
    return fetch(url, { method: 'POST', headers: { 'Content-Type': 'application/json' }, body: JSON.stringify(data) });
}

function load(url, target) {
    return fetch(url).then(r => r.text()).then(html => {
        const element = document.getElementById(target || 'partial');
        element.innerHTML = html;
        element.querySelectorAll('select[data-value]').forEach(s => s.value = s.dataset.value);
        element.querySelectorAll('[data-checked]').forEach(group => {
            const values = group.dataset.checked.split(',');
            group.querySelectorAll('input[type=checkbox]').forEach(c => c.checked = values.includes(c.value));
        });
    });
}

// Checkboxes give a list, or a comma string with data-join; a data-list field gives its comma list.
function formData(form) {
    const data = {};
    form.querySelectorAll('[name]').forEach(e => {
        if (e.type == 'checkbox') {
            data[e.name] = data[e.name] || [];
            if (e.checked) data[e.name].push(e.value);
        } else {
            data[e.name] = e.hasAttribute('data-list') ? e.value.split(',').filter(x => x.trim() != '') : e.value;
        }
    });
    form.querySelectorAll('[data-join]').forEach(e => data[e.name] = [].concat(data[e.name]).join(','));
    return data;
}

document.addEventListener('submit', e => {
    e.preventDefault();
    post(e.target.dataset.post, formData(e.target)).then(() => location.reload());
});

document.addEventListener('click', e => {
    const button = e.target.closest('button');
    if (!button || button.form) return;
    if (button.dataset.load) load(button.dataset.load);
    if (button.dataset.post) post(button.dataset.post, JSON.parse(button.dataset.body)).then(() => location.reload());
});

function table(rows) {
    if (!rows.length || !rows[0]) return '';
    const keys = Object.keys(rows[0]);
    return '<table><tr><th>' + keys.join('</th><th>') + '</th></tr>' + rows.map(r => '<tr><td>' + keys.map(k => r[k]).join('</td><td>') + '</td></tr>').join('') + '</table>';
}

function sensors(pid) {
    fetch('/InfoBannerAvailable?pid=' + pid).then(r => r.json()).then(available => {
        if (!available) return;
        Promise.all([fetch('/GetSensors?pid=' + pid).then(r => r.json()), fetch('/GetChart?pid=' + pid).then(r => r.json())])
            .then(data => document.getElementById('sensors').innerHTML = '<h2>Today</h2>' + table([data[0]]) + '<h2>Last day</h2>' + table(data[1]));
    });
}

function updateNotice() {
    fetch('/UpdateAvailable').then(r => r.json()).then(available => { if (available) load('/Partial/UpdateInfo', 'update'); });
}

function pageUnits() {
    document.querySelectorAll('[data-units]').forEach(cell => {
        fetch('/GetUnits?pid=' + cell.dataset.units).then(r => r.json()).then(units => {
            cell.textContent = units.map(u => u.Name).join(', ');
            cell.parentNode.querySelector('[name=UnitsSort]').value = units.map(u => u.ID).join(',');
        });
    });
}
